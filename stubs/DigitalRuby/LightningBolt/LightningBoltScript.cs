// Stand-in for the Lightning Bolt asset's script (outside code): only Trigger(), which draws
// nothing and counts the bolts fired.
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        /// <summary>Stand-in only: how often the bolt was triggered.</summary>
        public int triggerCount;

        public void Trigger()
        {
            triggerCount++;
        }
    }
}
