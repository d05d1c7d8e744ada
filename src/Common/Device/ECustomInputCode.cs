namespace SolreTec.Common.Device
{
	public enum ECustomInputCode
	{
		FirstButton,
		SecondButton,
		DoubleButton,
		ScrollMoveDown,
		ScrollMoveUp,
	}
}
