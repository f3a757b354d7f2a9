public class TextUtils {
	/// <summary>
	/// The MD5 of the bytes as 32 lowercase hex digits.
	/// </summary>
	public static string MD5(byte[] bytes) {
		return System.Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(bytes));
	}
}
