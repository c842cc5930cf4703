/*
 * Stand-in for the online leaderboard behind UnityScoreUploader's addScoreUrl, which cannot be had
 * here. It listens on 127.0.0.1 at the port it is given and takes the game's GET as a proxy receives
 * it (GET http://scores.example/AddScore.aspx?... HTTP/1.1) or plain. It recomputes the MD5 of the
 * values joined with the hash key as the game joins them: an accepted score is printed and appended
 * to scores.txt (200), a wrong hash is printed as refused (403).
 * Usage: ScoreServer PORT [HASHKEY]
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;

public static class ScoreServer
{
	public static void Main(string[] args)
	{
		string hashKey = args.Length > 1 ? args[1] : "YOUR_HASH_KEY";
		TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
		listener.Start();
		Console.WriteLine("Leaderboard listening on 127.0.0.1:" + args[0]);
		while (true)
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
				while (!string.IsNullOrEmpty(reader.ReadLine()))
				{
				}
				string target = request.Length > 1 ? request[1] : string.Empty;
				NameValueCollection values = HttpUtility.ParseQueryString(target.Contains('?') ? target.Substring(target.IndexOf('?') + 1) : string.Empty);
				string joined = string.Join(",", values["playername"], values["points"], values["maxcombo"], values["missed"], values["levelname"], hashKey);
				bool accepted = Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(joined))) == values["hash"];
				string score = string.Format("name {0}, score {1}, max combo {2}, missed {3}, song {4}", values["playername"], values["points"], values["maxcombo"], values["missed"], values["levelname"]);
				Console.WriteLine((accepted ? "accepted: " : "refused: ") + score);
				if (accepted)
				{
					File.AppendAllText("scores.txt", score + "\n");
				}
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + (accepted ? "200 OK" : "403 Forbidden") + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
			}
		}
	}
}
