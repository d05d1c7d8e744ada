using org.ElvoMex.Core;

namespace SolreTec.Common.Tools.Indexing
{
	/// <summary>
	/// A binder for one player's index: it binds once its player's index is set, and rebinds when
	/// the index changes.
	/// </summary>
	public abstract class AIndexedBinder : Binder
	{
		private bool _isBound;

		public int Index { get; private set; }

		protected AIndexedBinder()
		{
			AddDestroy(() =>
			{
				if (_isBound)
					Unbind();
			});
		}

		public void SetIndex(int index)
		{
			if (_isBound && index == Index)
				return;
			if (_isBound)
				Unbind();
			Index = index;
			_isBound = true;
			Bind();
		}

		protected virtual void Bind()
		{
		}

		protected virtual void Unbind()
		{
		}
	}
}
