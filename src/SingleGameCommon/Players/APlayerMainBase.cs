/*
 * Base for the player views that PlayerList creates and feeds. It carries an Index, requires
 * device updates, and leaves border settings empty by default.
 */
using SolreTec.Common.Device;

namespace SolreTec.SingleGameCommon.Players
{
    public abstract class APlayerMainBase : org.ElvoMex.Core.Binder
    {
        public int Index { get; protected set; }

        public abstract void UpdateDeviceData(int index, APlayerDevice device = null);

        public virtual void SetBorderSettings(int all, int current, float areaWidth)
        {

        }
    }
}
