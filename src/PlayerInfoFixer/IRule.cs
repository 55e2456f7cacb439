/*
 * Rule contract: Run works on a PlayerInfo together with a Unity GameObject body.
 */
using UnityEngine;

namespace PlayerInfoFixer {
    interface IRule {
        void Run(PlayerInfo playerInfo, GameObject instanceBody);
    }
}
