// Orientation, Piggy and text components as the engine runs them.
using org.ElvoMex.Core;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Orientation;
using SolreTec.Piggy.Base;
using SolreTec.Piggy.Blends;
using SolreTec.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalmeNo.Internal.Proto.Stellar;
using static Program;

namespace Tests
{
	/// <summary>
	/// The engine roots, Time, Screen and Settings.Model are static. Every class in the "engine"
	/// collection therefore runs its tests one at a time rather than in parallel with the others.
	/// </summary>
	[Collection("engine")]
	public class ComponentTests
	{
		/// <summary>
		/// Each callback appends a code to L so a whole sequence can be asserted as one string.
		/// ApplyState adds A plus the status number, PreApplyStatus adds P plus the status number,
		/// and the other two add Play or Win.
		/// </summary>
		private class P : APiggyStateBehaviour
		{
			public string L = "";
			protected override void ApplyState(MwGameState s) => L += "A" + (int)s.Status;
			protected override void PreApplyStatus(PEventGameState s) => L += "P" + (int)s;
			protected override void SetPlayState() => L += "Play";
			protected override void SetWinState() => L += "Win";
		}

		/// <summary>
		/// The root starts inactive. Components added under it get no Awake or OnEnable until the
		/// test calls SetActive(true), so they all start in the same frame.
		/// </summary>
		private static Transform Root()
		{
			TestHost.NewScene();
			var r = new GameObject("R");
			r.SetActive(false);
			return r.transform;
		}

		/// <summary>
		/// Stores a fresh MwGameState under "State", with the int cast to PEventGameState.
		/// </summary>
		private static void State(int s) => Settings.Model.Set("State", new MwGameState { Status = (PEventGameState)s });

		[Fact]
		public void ControllerFollowsScreenRatio()
		{
			var r = Root();
			Add<OrientationControllerStriped>(r);
			Settings.Model.Set("IsVerticalOrientation", true);
			var n = 0;
			Settings.Model.EventManager.Bind("OnScreenRatioChanged", () => n++);
			r.gameObject.SetActive(true);
			TestHost.Frames(2);
			Assert.Equal((false, 0), (Settings.Model.GetBool("IsVerticalOrientation", true), n));
			// Screen is static and shared. The finally block puts back 1920 by 1080 even if an
			// assertion fails, so later tests still see landscape.
			try
			{
				(Screen.width, Screen.height) = (1080, 1920);
				TestHost.Frames(2);
				Assert.Equal((true, 1), (Settings.Model.GetBool("IsVerticalOrientation"), n));
			}
			finally
			{
				(Screen.width, Screen.height) = (1920, 1080);
			}
			TestHost.Frames(2);
			Assert.Equal((false, 2), (Settings.Model.GetBool("IsVerticalOrientation", true), n));
		}

		[Fact]
		public void SwitchersApplyLayoutOnStartAndChangeOnly()
		{
			var r = Root();
			var cs = Add<CanvasScaler>(r);
			Set(Add<CanvasScalerOrientation>(r), "_canvasScaler", cs);
			var (h, v, hp, vp, t) = (Add<Transform>(r), Add<Transform>(r), Add<Transform>(r), Add<Transform>(r), Add<Transform>(r));
			Set(Set(Add<GameObjectsOrientation>(r), "_horizontalObjects", new[] { h.gameObject }), "_verticalObjects", new[] { v.gameObject });
			Set(Set(Set(Add<ObjectsParentOrientation>(r), "_objectsToTransfer", new[] { t }), "_horizontalParent", hp), "_verticalParent", vp);
			Set(Set(Add<ObjectsRotationOrientation>(r), "_objectsToRotate", new[] { t }), "_verticalRotation", new Vector3(0, 0, 90));
			// The nonzero position set before activation lets the test see the switch to the
			// vertical parent reset it to zero.
			t.localPosition = new Vector3(5, 5, 0);
			Settings.Model.Set("IsVerticalOrientation", true);
			r.gameObject.SetActive(true);
			// One frame with the flag true should give a 1080 by 1920 reference resolution, only
			// the vertical objects shown, t under vp at zero, and a 90 degree z rotation.
			TestHost.Frames(1);
			Assert.Equal((new Vector2(1080, 1920), false, true, vp, Vector3.zero, Quaternion.Euler(0, 0, 90)),
				(cs.referenceResolution, h.gameObject.activeSelf, v.gameObject.activeSelf, t.parent, t.localPosition, t.localRotation));
			// Switching back is expected to apply at once, with no frame run. It should give 1920
			// by 1080, only the horizontal objects shown, t under hp, and no rotation.
			Settings.Model.Set("IsVerticalOrientation", false);
			Assert.Equal((new Vector2(1920, 1080), true, false, hp, Quaternion.identity),
				(cs.referenceResolution, h.gameObject.activeSelf, v.gameObject.activeSelf, t.parent, t.localRotation));
			// v is shown by hand and the unchanged value is refreshed. v is expected to stay
			// shown, so the switchers act only when the value actually changes.
			v.gameObject.SetActive(true);
			Settings.Model.Refresh("IsVerticalOrientation");
			Assert.True(v.gameObject.activeSelf);
		}

		[Fact]
		public void PiggyStatesPlayOncePerRunAndReplayOnEnable()
		{
			var r = Root();
			var p = Add<P>(r);
			State(1);
			r.gameObject.SetActive(true);
			TestHost.Frames(1);
			foreach (var s in new[] { 2, 2, 0, 3, 2 })
				State(s);
			r.gameObject.SetActive(false);
			r.gameObject.SetActive(true);
			TestHost.Frames(1);
			// Expected trace: A1P1 for status 1 on the first frame. Then A2P2Play for the first 2,
			// only A2 for the repeated 2, only A0 for 0, A3P3Win for 3, and A2P2Play again for 2
			// after the 3. After the disable and enable and one more frame, only A2 is expected.
			Assert.Equal("A1P1A2P2PlayA2A0A3P3WinA2P2PlayA2", p.L);
		}

		/// <summary>
		/// Adds the blend together with a Graphic on the same object. It sets alpha end 1 and scale
		/// end one before the named overrides are applied.
		/// </summary>
		private static AxAnimBlendTwoColorScaleRandomDelay Blend(Transform r, params (string, object)[] f)
		{
			var b = Add<AxAnimBlendTwoColorScaleRandomDelay>(r, typeof(Graphic));
			Set(Set(b, "_alphaEnd", 1f), "_scaleEnd", Vector3.one);
			foreach (var (k, x) in f)
				Set(b, k, x);
			return b;
		}

		/// <summary>
		/// Returns the Graphic's alpha and the local scale, the two values the blend drives.
		/// </summary>
		private static (float, Vector3) Look(Component b) => (b.GetComponent<Graphic>().color.a, b.transform.localScale);

		[Fact]
		public void BlendWaitsThenFadesAndScalesInLoop()
		{
			var r = Root();
			var b = Blend(r, ("_delayMin", .5f), ("_delayMax", .5f), ("loop", true));
			var t2 = Add<MonoBehaviourTool2D>(r, typeof(RectTransform));
			r.gameObject.SetActive(true);
			// MonoBehaviourTool2D.RectTransform should return the object's own transform when it
			// is a RectTransform and null when it is a plain Transform.
			Assert.Same(t2.transform, t2.RectTransform);
			Assert.Null(Add<MonoBehaviourTool2D>(r).RectTransform);
			// With a fixed 0.5 s delay and 0.25 s frames, the expectations give a six-frame cycle.
			// Frames 1 and 2 stay at the start, and frame 3 is a quarter of the way in. Frame 6 is
			// back at zero and frame 9 is a quarter in again.
			TestHost.Frames(2, .25f);
			Assert.Equal((0f, Vector3.zero), Look(b));
			TestHost.Frames(1, .25f);
			Assert.Equal((.25f, Vector3.one * .25f), Look(b));
			TestHost.Frames(3, .25f);
			Assert.Equal((0f, Vector3.zero), Look(b));
			TestHost.Frames(3, .25f);
			Assert.Equal((.25f, Vector3.one * .25f), Look(b));
		}

		[Fact]
		public void BlendWithoutPositiveDelayStartsAtOnceAndClampsOnlyWhenAsked()
		{
			var r = Root();
			var c = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1.5f));
			// a leaves _delayMin at its default and u sets it to -1. Neither is expected to wait,
			// even though _delayMax is 5.
			var a = Blend(r, ("_delayMax", 5f), ("time", .5f), ("blend", c));
			var u = Blend(r, ("_delayMin", -1f), ("_delayMax", 5f), ("time", .5f), ("blend", c), ("_lerpClamped", false));
			r.gameObject.SetActive(true);
			// After two 0.25 s frames the 0.5 s blend is done, and the curve gives 1.5 at its end.
			// a is expected to clamp to alpha 1 and scale one. u keeps scale 1.5, but its alpha is
			// still expected at 1.
			TestHost.Frames(2, .25f);
			Assert.Equal((1f, Vector3.one), Look(a));
			Assert.Equal((1f, Vector3.one * 1.5f), Look(u));
		}

		[Fact]
		public void TextSetterWritesFormatAtOnceOrAfterDelayAndOnDisplay()
		{
			var r = Root();
			// This setter has no _field set, so its result is expected in "SystemMessage" after
			// its 0.5 s delay. The second setter writes "{Credits}" into "Now" at once.
			Set(Set(Add<TextToFieldModelSetter>(r), "_format", "{app.game.balance}: {Credits}"), "_delay", .5f);
			Set(Set(Add<TextToFieldModelSetter>(r), "_format", "{Credits}"), "_field", "Now");
			var m = Settings.Model;
			m.Set("Credits", 5);
			r.gameObject.SetActive(true);
			// At 0.5 s, "Now" is expected to be already "5" while "SystemMessage" is still null.
			// The delayed text should appear only on the third frame, at 0.75 s, as "Balance: 5".
			TestHost.Frames(2, .25f);
			Assert.Equal(("5", null), (m.Get<string>("Now"), m.Get<string>("SystemMessage")));
			TestHost.Frames(1, .25f);
			Assert.Equal("Balance: 5", m.Get<string>("SystemMessage"));
			// Changing Credits and then setting Display is expected to rewrite both fields at
			// once, with no frame run.
			m.Set("Credits", 7);
			m.Set("Display", 1);
			Assert.Equal(("7", "Balance: 7"), (m.Get<string>("Now"), m.Get<string>("SystemMessage")));
		}
	}
}
