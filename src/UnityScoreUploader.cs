/*
 * Sends a score to the online leaderboard as a GET request whose query string carries the player
 * name, points, max combo, misses, level name and a hash.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public static class UnityScoreUploader {

	private static string hashKey = "YOUR_HASH_KEY";
	private static string addScoreUrl = "http://scores.example/AddScore.aspx?";

	public static IEnumerator UploadScore(string playerName, long points, int maxCombo, int missed, string levelName)
	{
		// The hash input joins the same values with commas and appends hashKey, which is never put
		// in the URL itself.
		string hash = CalculateMD5Hash(string.Format("{0},{1},{2},{3},{4},{5}", playerName, points.ToString(), maxCombo.ToString(), missed.ToString(), levelName, hashKey));
		string post_url = string.Format("{0}playername={1}&points={2}&maxcombo={3}&missed={4}&levelname={5}&hash={6}", addScoreUrl, System.Uri.EscapeDataString(playerName), points, maxCombo, missed, System.Uri.EscapeDataString(levelName), hash);
		WWW hs_post = new WWW(post_url);
		yield return hs_post;
	}

	private static string CalculateMD5Hash(string input)
	{
		MD5 md5 = MD5.Create();
		byte[] inputBytes = Encoding.ASCII.GetBytes(input);
		byte[] hashBytes = md5.ComputeHash(inputBytes);
		StringBuilder sb = new StringBuilder();
		for(int i=0;i<hashBytes.Length;i++)
		{
			// X2 gives two uppercase hex digits per byte, so the 16-byte MD5 result becomes a
			// 32-character string.
			sb.Append(hashBytes[i].ToString("X2"));
		}
		return sb.ToString();
	}

}
