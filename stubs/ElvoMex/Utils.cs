// Replacement of the in-house framework org.ElvoMex: small tools.
using System;
using org.ElvoMex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace org.ElvoMex.Tools
{
	public static class Constants
	{
		public static string OnChanged(string key) => $"On{key}Changed";
	}

	public static class CommonUtils
	{
		public static string Field(int index, string name) => $"P{index}{name}";
		public static string GetReloadStateName() => Settings.GlobalModel.Get("ReloadStateName", "");
	}

	public static class SceneLogger
	{
		public static void ChangeScene(string name)
		{
			Log.Info($"Change scene {SceneManager.GetActiveScene().name} -> {name}");
			SceneManager.LoadScene(name);
		}
	}
}

namespace org.ElvoMex.Tools.GlobalModelFields
{
	public static class Internal
	{
		public static string BillingName;
		public static string WsPrefix;
		public static string ApiPath;
		public static string Currency;
	}
}

namespace org.ElvoMex.Tools.Internal
{
	public class GameTcpException<TStatus> : Exception
	{
		public TStatus Status { get; }

		public GameTcpException(TStatus status, string message) : base($"{status}: {message}")
		{
			Status = status;
		}
	}
}

namespace org.ElvoMex.Core.Utils
{
	public static class StaticUtils
	{
		public static bool FEquals(float a, float b, float epsilon) => Math.Abs(a - b) < epsilon;
	}

	public static class ColorExtensions
	{
		public static Color SetA(this Color color, float a) => new Color(color.r, color.g, color.b, a);
	}
}
