using MessageCenterUI.Localization;

namespace MessageCenterUI.Tests;

[Collection(GlobalStateCollection.Name)]
public class LocalizationTests
{
    // SampleProduct/de/LC_MESSAGES/SampleProduct.mo translates only "Search" in the context "MessageCenter.Search", as "Suchen".
    [Fact]
    public void StringsComeFromTheProductCatalogForTheLocale()
    {
        try
        {
            new PoLocalizer().InitializeAssembly("deu", "SampleProduct");

            Assert.Equal("Suchen", LocalizedStrings.SearchPlaceholder);
            Assert.Equal("Training", LocalizedStrings.Category_Training);
        }
        finally
        {
            // No catalog is found for this product: every string is its msgid again.
            new PoLocalizer().InitializeAssembly("enu", "NoSuchProduct");
        }

        Assert.Equal("Search", LocalizedStrings.SearchPlaceholder);
    }
}
