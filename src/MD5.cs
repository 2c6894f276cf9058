using System.Text;

// The hex MD5 digest of a string, read through the (string) cast.
public class MD5 {
	string hex;

	public MD5(string s) {
		hex = System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
	}
	public static explicit operator string(MD5 m) {
		return m.hex;
	}
}
