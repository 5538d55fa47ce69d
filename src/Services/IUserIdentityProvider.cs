/*
 * Gives the user identity as JSON or hash, plus product and locale.
 */
namespace MessageCenterUI.Services;

public interface IUserIdentityProvider
{
    string GetAsJson();
    string GetAsHash();
    string GetProduct();
    string GetLocale();
}
