using MessageCenterUI.Localization;

namespace MessageCenterUI.Tests;

[Collection(GlobalStateCollection.Name)]
public class LocalizationTests
{
    // SampleProduct/de/LC_MESSAGES/SampleProduct.mo translates "Search" in the context "MessageCenter.Search", as "Suchen",
    // and "Training" in the context "MessageCenter.Category", as "Schulung".
    [Fact]
    public void StringsComeFromTheProductCatalogForTheLocale()
    {
        try
        {
            new PoLocalizer().InitializeAssembly("deu", "SampleProduct");

            Assert.Equal("Suchen", LocalizedStrings.SearchPlaceholder);
            Assert.Equal("Podcasts", LocalizedStrings.Category_Podcast);
        }
        finally
        {
            // No catalog is found for this product: every string is its msgid again.
            new PoLocalizer().InitializeAssembly("enu", "NoSuchProduct");
        }

        Assert.Equal("Search", LocalizedStrings.SearchPlaceholder);
    }
}
