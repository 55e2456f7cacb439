/*
 * Runs the rules on a player's inventory and instanced body in a fixed order: body belt,
 * dominance, then dependency. A belt added by the first rule is already in the inventory when the
 * later rules read it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PlayerInfoFixer
{
    public static class Fixer
    {
        private static List<IRule> rules;

        static Fixer()
        {
            rules = new List<IRule>();
            rules.Add(new BodyBeltRule());
            rules.Add(new DominanceRule());
            rules.Add(new DependencyRule());
        }

        public static void Fix(PlayerInfo playerInfo, GameObject instancedBody)
        {
            foreach (var rule in rules)
            {
                rule.Run(playerInfo, instancedBody);
            }
        }
    }
}
