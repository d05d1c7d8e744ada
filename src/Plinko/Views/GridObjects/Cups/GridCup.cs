using TMPro;
using UnityEngine;

namespace SolreTec.Plinko.Views.GridObjects.Cups
{
	public class GridCup : AGridObject
	{
		[SerializeField]
		private TMP_Text _multiplierText;
		private int _multiplier;

		public int Index { get; set; }

		public int Multiplier
		{
			get => _multiplier;
			set
			{
				_multiplier = value;
				if (_multiplierText)
					_multiplierText.text = $"x{value}";
			}
		}
	}
}
