/*
 * Reads four startup settings into global fields. Each value is looked up first in the page URL's
 * query, then from a JS-side value, and finally falls back to a fixed default.
 */
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.GlobalModelFields;
using UnityEngine;

namespace SolreTec.WebInternal
{
	public class GalleNoTools
	{
		public static void LoadInfo()
		{
			org.ElvoMex.Tools.GlobalModelFields.Internal.BillingName = GetParam("BILLING_NAME", "billing_name", "demobill");
			org.ElvoMex.Tools.GlobalModelFields.Internal.WsPrefix = GetParam("WS_PREFIX", "ws_prefix", "");
			org.ElvoMex.Tools.GlobalModelFields.Internal.ApiPath = GetParam("API_PATH", "api_path", "v1/api");
			org.ElvoMex.Tools.GlobalModelFields.Internal.Currency = GetParam("CURRENCY", "currency", "");
		}

		public static string GetParam(string paramJsName, string paramQueryName, string defaultValue)
		{
			var res = WebUtils.ExtractField(Application.absoluteURL, paramQueryName);
			// An empty query value counts as missing, just like an absent one. For example, with
			// no billing_name in the URL and no BILLING_NAME value, BillingName becomes demobill.
			if (string.IsNullOrEmpty(res))
			{
				res = WebUtils.GetParamValue(paramJsName, null);
				Log.Info($"GetParam from JS: {paramJsName}={res}");
			}
			else
				Log.Info($"GetParam from query: {paramQueryName}={res}");

			if (string.IsNullOrEmpty(res))
			{
				res = defaultValue;
				Log.Info($"Set default param: {paramJsName}={res}");
			}
			return res;
		}
	}
}
