/*
 * Holds RSA public keys as XML key-value strings, the format that .NET's RSA FromXmlString reads.
 * LicenseHelper checks the signatures of version 0 and 1 licenses against a key named
 * LicenseKey_2013 and those of later versions against LicenseKey_2017. TokenHelper checks every
 * token against TokenKey_2017. Only public keys are held, so these values can verify signatures
 * but cannot create them.
 */
#region Using Directives


#endregion // Using Directives

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants
{
    static class PublicKeys
    {
        internal static string LicenseKey_2013 = "<RSAKeyValue><Modulus>X+ls0j2qaZt6y79+8xEb21+bWt6IJ2lYP9jhGxFEnnZv6KcYTyuAO3ZiIBJVQ5nf65PID+p/PwL6BwKk+J+v2w==</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";

        internal static string LicenseKey_2017 = "<RSAKeyValue><Modulus>0mVpVAE3IBKWFF1BcB8Rq+8vbgeGh6knboeOPLJJeqRTLldt53CX8wMgEhTVP1RqV0seBjxzamhD1fbgi5ly4OpwYuN/FqkSmtpEqsDVtkmGAxsj9ikJksP4v3NdqaFlB1uBHdXDxR6292sQ3m8ld4SjGebioPiD0CrZSiBM8FZ7yNgPBnmU5MN5l8zjtDmlMLrNyNBFJZi9TsNPaQgwtEPtu9XcrqaFo4k65fA1jWVycLxclye7SXjtm/J7YY8CI1DX1j3vJ5WL2NZdFDjKcA91hNtm42YWTwYfK2IazQCZePm7JQf0Qgu/W2ENYfvF6WOy7+5S2gsW5ZKyEctNWQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        internal static string TokenKey_2017 = "<RSAKeyValue><Modulus>wZqfW3MkxmfpmuIFFjRRqoSBzIObpLLXzJidXn0hAECI/TMdlUTGHjK1CFFKQDOwe2/VrtFXYgbLJuBUn1ctz8QulT5QVS3WhlXtka/wbCDxOL+ayn4049ZZuK5/UspJm4FjTEi2TdS469sy5AkhSqaBzqgGptqFdrN9eyyVl+IS7eMuG9R5mKpE9M/PdUIzdlXqtS/Mhoq//77jjFRdimjfWEq5g9Ys9P8Z/+UWzDlpvC3hJ3rqQjB7OaparK9Hpg6X3felCsuqaKr4/oU5nbk9RdsIcMQehfMRs54gutEqZFM1pnBybXa3bYoYzPwau6ap1HfStKvd6KGDDVc4UQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>"; 
    }
}
