/*
 * Writes its formatted text into a model field, once at start and again on each OnDisplayChanged
 * event. The first write happens either immediately or after a delay.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools.Texts;
using UnityEngine;

namespace SolreTec.Tools
{
    public class TextToFieldModelSetter : AHaveFormatField
    {
        [SerializeField] private float _delay = -1;
        [SerializeField] private string _field = "SystemMessage";

        public TextToFieldModelSetter()
        {
            AddStart(StartThis);
        }

        private void StartThis()
        {
            AutoBind("OnDisplayChanged", Changed);
            // Any non-negative delay, zero included, runs through Path after stopping whatever
            // Path was doing. The default of -1 writes at once.
            if (_delay >= 0)
            {
                Path.StopPath();
                Path.Wait(_delay).Action(Changed);
            }
            else
                Changed();
        }

        private void Changed()
        {
            Model.Set(_field, Text.Get(Format, Model));
        }
    }
}
