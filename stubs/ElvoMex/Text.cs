// Replacement of the in-house framework org.ElvoMex: translations and formatted texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.Translation
{
	// Reads Resources/translations.txt (key=text lines) beside the program.
	public static class Text
	{
		private static Dictionary<string, string> _texts;

		private static Dictionary<string, string> Texts => _texts ??= File
			.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "translations.txt"))
			.Where(line => line.Contains('='))
			.Select(line => line.Split('=', 2))
			.ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());

		public static string Get(string key, params object[] args)
		{
			var text = Texts.TryGetValue(key, out var found) ? found : key;
			return args.Length > 0 ? string.Format(text, args) : text;
		}

		// Fills each {name} of the (translated) format with a translation or a model value.
		public static string Get(string format, DynamicModel model) =>
			Regex.Replace(Get(format), @"\{([\w.]+)\}", match =>
			{
				var name = match.Groups[1].Value;
				if (Texts.TryGetValue(name, out var text))
					return text;
				return model.ContainsKey(name) ? model.Get<object>(name)?.ToString() : match.Value;
			});
	}
}

namespace org.ElvoMex.Tools.Texts
{
	public abstract class AHaveFormatField : Binder
	{
		[UnityEngine.SerializeField] protected string _format = "";

		public string Format => _format;
	}
}
