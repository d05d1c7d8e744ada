// Stand-in for the framework's page URL/parameter helpers.
using System;
using System.Web;

namespace org.ElvoMex.Tools
{
	public static class WebUtils
	{
		public static string ExtractField(string url, string name)
			=> Uri.TryCreate(url, UriKind.Absolute, out var uri) ? HttpUtility.ParseQueryString(uri.Query)[name] : null;

		public static string GetParamValue(string name, string defaultValue)
			=> Environment.GetEnvironmentVariable(name) ?? defaultValue;
	}
}
