/*
 * Round-trips data through the client's RSA and Rijndael classes.
 */
using System.Linq;
using Gallanex;
using Xunit;

// The client's own RSA and Rijndael classes.
public class CryptoTests
{
    [Fact]
    public void Rsa_public_key_holds_no_private_part_and_a_range_is_encrypted_alone()
    {
        var rsa = new RSA();
        // The public key XML carries no D element, the private exponent.
        Assert.DoesNotContain("<D>", rsa.PublicKey);

        byte[] src = Enumerable.Range(1, 10).Select(i => (byte)i).ToArray();
        byte[] dst = new byte[1024];
        // Encrypts the 5 bytes from offset 2 (values 3 to 7); the return value is the byte count
        // written into dst.
        int length = rsa.Encrypt(src, 2, 5, dst);
        Assert.Equal(new byte[] { 3, 4, 5, 6, 7 }, rsa.Decrypt(dst.Take(length).ToArray()));
    }

    [Fact]
    public void Rijndael_gives_back_the_text_it_encrypted()
    {
        var rijndael = new Rijndael();
        Assert.Equal("Données PMSI", rijndael.Decrypt(rijndael.Encrypt("Données PMSI")));
    }
}
