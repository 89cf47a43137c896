using System.Security.Cryptography;
using System.Text;

// The unlock code of an era bought with coins: a hash of the era, the secret and the device.
public class EncDec {
	
	public static string getWorldChain(int world, string secret, string deviceId) {
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(world + ":" + secret + ":" + deviceId));
		var s = "";
		for (var i = 0; i < hash.Length; i++) s += hash[i].ToString("x2");
		return s;
	}
	
	public static bool isWorldChainCorrect(string chain, int world, string secret, string deviceId) {
		return chain == getWorldChain(world, secret, deviceId);
	}
}
