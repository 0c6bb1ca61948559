/*
 * Builds a plain-text diagnostic report with three sections in a fixed order: a clock comparison
 * against an online time service, the TLS check reported by an external web endpoint, and the
 * operating system version. Each network probe catches its own exceptions and returns the
 * exception text as its section body, so a report is produced even when the network fails.
 * AppendSection separates the sections with dashed title lines.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public static class DiagnosticService
{
	public static async Task<string> GenerateDiagnosticDataAsync()
	{
		var sb = new StringBuilder();

		AppendSection(sb, "Time Skew", await TestClockSkewAsync());

		AppendSection(sb, "TLS", await TestTlsAsync());

		AppendSection(sb, "Operating System", GetOsVersion());

		return sb.ToString();
	}

	private static string GetOsVersion()
	{
		// The version is read through native interop; only major and minor are kept, so major 10
		// and minor 0 give "10.0".
		SafeNativeMethods.RtlGetVersion(out var osVersionInfo);
		return new Version(
			(int)osVersionInfo.MajorVersion,
			(int)osVersionInfo.MinorVersion).ToString();
	}

	private static async Task<string> TestClockSkewAsync()
	{
		try
		{
			var sb = new StringBuilder();
			var result = await GetNistTimeAsync();
			sb.AppendLine(result);
			// Local time and UTC are written in round-trip format next to the remote answer so a
			// reader can compare them for skew.
			sb.AppendLine($"PC Time : {DateTime.Now:O}");
			sb.AppendLine($"UTC Time: {DateTime.UtcNow:O}");
			return sb.ToString();
		}
		catch (Exception e)
		{
			return (e.ToString());
		}
	}

	private static void AppendSection(StringBuilder sb, string sectionName, string content)
	{
		sb.AppendLine("----------------------- " + sectionName + " -----------------------");
		sb.AppendLine(content);
	}

	private static async Task<string> TestTlsAsync()
	{
		try
		{
			var httpWebRequest = (HttpWebRequest)WebRequest.Create("https://www.howsmyssl.com/a/check");
			httpWebRequest.Method = "GET";
			var webResponse = await httpWebRequest.GetResponseAsync();
			string result;
			using var streamreader =
				new StreamReader(webResponse.GetResponseStream());
			result = await streamreader.ReadToEndAsync();
			// JSON bodies are re-indented for readability; any other content type is returned as
			// received.
			if (webResponse.ContentType.Contains("json"))
				result = Newtonsoft.Json.Linq.JToken.Parse(result).ToString(Formatting.Indented);
			webResponse.Close();
			streamreader.Close();
			return result;
		}
		catch (Exception e)
		{
			return (e.ToString());
		}
	}

	private static async Task<string> GetNistTimeAsync()
	{
		var htmlRequest = (HttpWebRequest)WebRequest.Create("https://worldtimeapi.org/api/ip");
		htmlRequest.Method = "GET";
		htmlRequest.Accept = "*/*";
		htmlRequest.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";
		// Caching is disabled so a stored copy of an earlier answer cannot hide a skew.
		htmlRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
		using HttpWebResponse timeResponse = (HttpWebResponse)await htmlRequest.GetResponseAsync();

		using (var sr = new StreamReader(timeResponse.GetResponseStream()))
		{
			var result = await sr.ReadToEndAsync();
			// Only an OK body is parsed as JSON; a parse failure or a request error surfaces as an
			// exception that TestClockSkewAsync turns into text.
			if (timeResponse.StatusCode == HttpStatusCode.OK)
			{
				return Newtonsoft.Json.Linq.JToken.Parse(result).ToString(Formatting.Indented);
			}
			else
			{
				return result;
			}
		}
	}
}
