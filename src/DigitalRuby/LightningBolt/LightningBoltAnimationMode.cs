/*
 * Four animation modes, None through PingPong, with implicit values 0 to 3.
 */
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public enum LightningBoltAnimationMode
    {
        None,
        Random,
        Loop,
        PingPong
    }
}
