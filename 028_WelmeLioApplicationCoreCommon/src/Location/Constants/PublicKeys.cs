/*
 * Holds the RSA public key, in .NET XML key-value form, that LocaleHelper.VerifySignature checks
 * locale signatures against; with only the public half it can verify signatures but not create
 * them.
 */
namespace WelmeLio.ApplicationCore.Common.Location.Constants
{
    internal static class PublicKeys
    {
        internal static string LicenseKey_2017 = @"<RSAKeyValue><Modulus>0mVpVAE3IBKWFF1BcB8Rq+8vbgeGh6knboeOPLJJeqRTLldt53CX8wMgEhTVP1RqV0seBjxzamhD1fbgi5ly4OpwYuN/FqkSmtpEqsDVtkmGAxsj9ikJksP4v3NdqaFlB1uBHdXDxR6292sQ3m8ld4SjGebioPiD0CrZSiBM8FZ7yNgPBnmU5MN5l8zjtDmlMLrNyNBFJZi9TsNPaQgwtEPtu9XcrqaFo4k65fA1jWVycLxclye7SXjtm/J7YY8CI1DX1j3vJ5WL2NZdFDjKcA91hNtm42YWTwYfK2IazQCZePm7JQf0Qgu/W2ENYfvF6WOy7+5S2gsW5ZKyEctNWQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    }
}
