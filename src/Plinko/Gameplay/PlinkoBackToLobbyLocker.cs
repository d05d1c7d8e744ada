/*
 * Sets BackToLobbyBlock to true while the PlinkoBalls list in the model holds any ball, and false
 * when it is missing or empty, rechecking on each change notice for that list.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using SolreTec.Plinko.Views.Balls;
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.Plinko.Gameplay
{
	public class PlinkoBackToLobbyLocker : Binder
	{
		protected override void BindOnStart ()
		{
			base.BindOnStart();

			AutoBind(Constants.OnChanged("PlinkoBalls"), OnPlinkoBallsChanged);
		}

		private void OnPlinkoBallsChanged ()
		{
			var balls = Model.Get<List<PlinkoBall>>("PlinkoBalls");
			if (balls == null || balls.Count == 0)
			{
				Model.Set("BackToLobbyBlock", false);
				return;
			}

			Model.Set("BackToLobbyBlock", true);
		}
	}
}
