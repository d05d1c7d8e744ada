// Player list, single-seat container and disconnect message.
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Device;
using SolreTec.Lobby;
using SolreTec.SingleGameCommon.Players;
using TMPro;
using UnityEngine;
using Xunit;
using static Program;

namespace Tests
{
	[Collection("engine")]
	public class PlayerTests
	{
		private static DynamicModel M => Settings.Model;
		private static DynamicModel G => Settings.GlobalModel;
		/// <summary>
		/// Disconnected-all-devices object made by List, kept so tests can check when it is shown.
		/// </summary>
		private GameObject _all;

		/// <summary>
		/// Starts each test with a new scene, an empty device list and a global PlayersCount of 0.
		/// The root is inactive until the setup under it is complete.
		/// </summary>
		private static GameObject Root()
		{
			TestHost.NewScene();
			G.Set("PlayersDevices", new List<APlayerDevice>());
			G.Set("PlayersCount", 0);
			var root = new GameObject("r");
			root.SetActive(false);
			return root;
		}

		private static GameObject O(Transform t) => Add<Transform>(t).gameObject;

		/// <summary>
		/// The order in which children are added fixes the indexes C, On and W use. 0 is the
		/// balance text, 1 and 2 are the left and right glows, and 3 and 4 are the left and right
		/// borders. 5 is the disconnect message object and 6 is its text.
		/// </summary>
		private static LobbyPlayerMain Slot(Transform parent)
		{
			var slot = Add<LobbyPlayerMain>(parent, typeof(RectTransform));
			var t = (RectTransform)slot.transform;
			t.sizeDelta = new Vector2(240, 200);
			Set(slot, "_balanceText", Add<TMP_Text>(t));
			var b = new PlayerBorders();
			foreach (var f in new[] { "_glowLeft", "_glowRight" })
				Set(b, f, O(t));
			foreach (var f in new[] { "_borderLeft", "_borderRight" })
				Set(b, f, Add<RectTransform>(t, typeof(RectTransform)));
			Set(slot, "_borders", b);
			var m = new PlayerDisconnectMessage();
			Set(m, "_disconnectMessage", O(t));
			Set(m, "_tDisconnectMessage", Add<TMP_Text>(t));
			Set(Add<PlayerDisconnect>(t), "_disconnectMessage", m);
			return slot;
		}

		private PlayerList List(float width = 1920)
		{
			var root = Root();
			var l = Add<PlayerList>(root.transform, typeof(RectTransform));
			((RectTransform)l.transform).sizeDelta = new Vector2(width, 200);
			// The prototype slot is itself the list's first child, so Slots skips it.
			Set(l, "_proto", Slot(l.transform));
			Set(l, "_disconnectedAllDevices", _all = O(root.transform));
			root.SetActive(true);
			TestHost.Frames(1);
			return l;
		}

		/// <summary>
		/// includeInactive is true so hidden slots are counted. The walk is depth first, which puts
		/// the prototype first, and Skip(1) drops it.
		/// </summary>
		private static LobbyPlayerMain[] Slots(PlayerList l) => l.GetComponentsInChildren<LobbyPlayerMain>(true).Skip(1).ToArray();
		private static Transform C(Component s, int i) => s.transform.GetChild(i);
		private static bool On(Component s, int i) => C(s, i).gameObject.activeSelf;
		private static float W(Component s, int i) => ((RectTransform)C(s, i)).rect.width;
		/// <summary>
		/// Model player count, global player count, active player count, and the active indexes
		/// joined with commas. For example, (2, 2, 2, "1,2").
		/// </summary>
		private static (int, int, int, string) N => (M.GetInt("PlayersCount"), G.GetInt("PlayersCount"), M.GetInt("PlayersCountActive"), string.Join(",", M.Get<List<int>>("ActivePlayerIndexes")));
		private static void Plug(bool on, params int[] ids)
		{
			foreach (var i in ids)
				StandInPlayerDevice.Get(i).SetConnected(on);
		}

		[Fact]
		public void SlotPerDeviceUpToMaxOnlyAdded()
		{
			var l = List();
			M.Set("MaxPlayerCount", 2);
			// With a maximum of 2, devices 1, 2 and 3 should give slots only for 1 and 2. Sixty
			// unchanged frames should raise no OnActivePlayerIndexesChanged.
			Plug(true, 1, 2, 3);
			Assert.Equal(new[] { 1, 2 }, Slots(l).Select(s => s.Index));
			Assert.Equal((2, 2, 2, "1,2"), N);
			var n = 0;
			M.EventManager.Bind("OnActivePlayerIndexesChanged", () => n++);
			TestHost.Frames(60);
			Assert.Equal(0, n);
			// A list holding only device 2 should leave the first slot showing index 2 and hide
			// the second. An empty list should keep both slots but hide them, show _all, and give
			// counts (2, 2, 0, "").
			G.Set("PlayersDevices", new List<APlayerDevice> { StandInPlayerDevice.Get(2) });
			TestHost.Frames(30);
			var s = Slots(l);
			Assert.Equal((2, true, false, "2"), (s[0].Index, s[0].gameObject.activeSelf, s[1].gameObject.activeSelf, N.Item4));
			G.Set("PlayersDevices", new List<APlayerDevice>());
			TestHost.Frames(30);
			Assert.Equal(2, Slots(l).Length);
			Assert.Equal((false, true, (2, 2, 0, "")), (Slots(l)[0].gameObject.activeSelf, _all.activeSelf, N));
		}

		[Fact]
		public void DisconnectedHiddenAfterHideTimeUnlessBalance()
		{
			var l = List();
			// Both players are unplugged, and player 2 has a balance of 5. After 30 frames slot 1
			// is still expected to be visible.
			Plug(false, 1, 2);
			M.Set("P2BalanceReal", 5L);
			var s = Slots(l);
			TestHost.Frames(30);
			Assert.True(s[0].gameObject.activeSelf);
			// Pushing each LastConnectTime 11 s back should hide player 1. Player 2 stays because
			// of the balance, leaving one active player with index "2".
			foreach (var i in new[] { 1, 2 })
				typeof(PlayerDisconnectMessage).GetProperty("LastConnectTime").SetValue(M.Get<PlayerDisconnectMessage>($"P{i}PlayerComponentDisconnect"), DateTime.Now.AddSeconds(-11));
			TestHost.Frames(30);
			Assert.Equal((false, true, false, 1, "2"), (s[0].gameObject.activeSelf, s[1].gameObject.activeSelf, _all.activeSelf, N.Item3, N.Item4));
			// Once the balance is 0, player 2 is also expected to be hidden, with _all shown and
			// no active player.
			M.Set("P2BalanceReal", 0L);
			TestHost.Frames(30);
			Assert.Equal((false, true, 0), (s[1].gameObject.activeSelf, _all.activeSelf, N.Item3));
		}

		[Fact]
		public void BordersGlowUnderFiveAndShrinkPastIt()
		{
			var l = List(1200);
			M.Set("MaxPlayerCount", 10);
			Plug(true, 1, 2, 3, 4);
			var s = Slots(l);
			// With four players on a 1200 wide list, the expected values are as follows. The first
			// slot glows left, the last slot glows right, and the inner glows are off. The first
			// slot's left border is shown, and border width is 12.2 to three decimals.
			Assert.Equal((true, false, false, true, true), (On(s[0], 1), On(s[0], 2), On(s[3], 1), On(s[3], 2), On(s[0], 3)));
			Assert.Equal(12.2f, W(s[2], 3), 3);
			// With a fifth player all glows and left borders are expected off, and only inner
			// right borders are shown. With ten players a right border is expected to be 6.1 wide.
			Plug(true, 5);
			s = Slots(l);
			Assert.Equal((false, false, false, true, false), (On(s[0], 1), On(s[4], 2), On(s[0], 3), On(s[0], 4), On(s[4], 4)));
			Plug(true, 6, 7, 8, 9, 10);
			Assert.Equal(6.1f, W(Slots(l)[9], 4), 3);
		}

		[Fact]
		public void MessageShownWhileDisconnected()
		{
			var l = List();
			// Unplugging player 1 should show child 5 with "Player 1 unplugged", and plugging it
			// back in should hide it.
			Plug(false, 1);
			var s = Slots(l)[0];
			Assert.Equal((true, "Player 1 unplugged"), (On(s, 5), C(s, 6).GetComponent<TMP_Text>().text));
			Plug(true, 1);
			Assert.False(On(s, 5));
		}

		[Fact]
		public void SingleSeatTakesIndexOne()
		{
			var root = Root();
			var p = Slot(root.transform);
			Set(Add<PlayerContainerSingle>(root.transform), "_player", p);
			root.SetActive(true);
			// Only device 2 is connected, yet the single seat is expected to take index 1 and
			// report player 1 as disconnected. The counts should be (1, 1, 1, "1").
			Plug(true, 2);
			Plug(false, 1);
			TestHost.Frames(30);
			Assert.Equal((1, true), (p.Index, M.GetBool("P1PlayerDisconnected")));
			Assert.Equal((1, 1, 1, "1"), N);
		}
	}
}
