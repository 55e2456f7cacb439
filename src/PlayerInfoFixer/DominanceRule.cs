using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayerInfoFixer
{
    /// <summary>
    /// Hides hair and hat while a visible helmet is equipped, and shows them again otherwise.
    /// </summary>
    class DominanceRule : RuleBase
    {
        private static List<Fact> dominanceFacts;

        static DominanceRule()
        {
            CreateDefauleDominantCategories();
        }

        private static void CreateDefauleDominantCategories()
        {
            //if it's already created don't do it again
            if (dominanceFacts != null)
                return;
            dominanceFacts = new List<Fact>();
            Fact fact = new Fact();
            fact.affectingCategory = CustomizationStyle.HelmetStyle;
            fact.dependentCategory = CustomizationStyle.HairStyle;
            dominanceFacts.Add(fact);
            Fact fact2 = new Fact();
            fact2.affectingCategory = CustomizationStyle.HelmetStyle;
            fact2.dependentCategory = CustomizationStyle.HatStyle;
            dominanceFacts.Add(fact2);
        }

        protected override void Apply(ItemInfo affectingItemInfo, ItemInfo dependentItemInfo, GameObject instanceBody)
        {
            //if affecting item is equipped,dependent item's mesh will not be visible
            if (affectingItemInfo.IsEquipped && affectingItemInfo.Visible)
            {
                dependentItemInfo.SetVisible(false, instanceBody);
            }
            else
            {
                dependentItemInfo.SetVisible(true, instanceBody);
            }
        }

        protected override List<Fact> GetFacts()
        {
            return dominanceFacts;
        }

        /// <summary>
        /// While no helmet is worn every item qualifies, unequipped ones included, so an unequipped
        /// helmet still reaches Apply and makes its dependents visible again. While one is worn, only
        /// worn ones qualify, so an unequipped helmet earlier in item order cannot show them.
        /// </summary>
        protected override bool IsAffectingItemCandidate(ItemInfo item)
        {
            var inventory = item.PlayerInfo.inventory;
            return (item.IsEquipped && item.Visible) || !inventory.Items.Concat(new[] { inventory.hotItem }).Any(i =>
                i != null && i.IsEquipped && i.Visible && i.StoreItem.customizationStyle == item.StoreItem.customizationStyle);
        }
    }
}
