/*
 * Lists the three OAuth signature methods: HMAC-SHA1, plaintext and RSA-SHA1.
 */
namespace Valraria.InfraStructure.Utilities.ValrariaApi
{
    public enum OAuthSignatureType
    {
        HMACSHA1, PLAINTEXT, RSASHA1 
    }
}
