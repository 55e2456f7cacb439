/*
 * Shared engine for rules that tie an affecting item category to a dependent one. Run gathers the
 * inventory items plus the hot item and pairs each affecting candidate with every fact naming its
 * category. Then, for each dependent candidate, it applies the first pair whose dependent category
 * matches. Subclasses supply the facts, Apply and, if they need them, stricter candidate tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayerInfoFixer
{
    abstract class RuleBase : IRule
    {
        protected struct ExtendedFact
        {
            public Fact fact;
            public ItemInfo affectingItemInfo;
        }

        protected RuleBase()
        {

        }

        public void Run(PlayerInfo playerInfo, GameObject instanceBody)
        {
            var facts = GetFacts();
            IEnumerable<ItemInfo> items = playerInfo.inventory.Items;
            if (playerInfo.inventory.hotItem != null)
                items = items.Concat(new [] { playerInfo.inventory.hotItem });

            var finalFacts = FindFacts(items, facts);

            foreach (var item in items)
            {
                var dependentItem = item;
                if (IsDependentItemCandidate(dependentItem))
                {
                    // Only the first match is used, so if a hat and a helmet both qualify for
                    // hair, the one earlier in item order wins. A dependent with no qualifying
                    // affecting item is left untouched.
                    var index = finalFacts.FindIndex((rule) => rule.fact.dependentCategory == dependentItem.StoreItem.customizationStyle);
                    if (index >= 0)
                    {
                        Apply(finalFacts[index].affectingItemInfo, dependentItem, instanceBody);
                    }
                }
            }
        }

        private List<ExtendedFact> FindFacts(IEnumerable<ItemInfo> items, List<Fact> facts)
        {
            var finalFacts = new List<ExtendedFact>();

            foreach (var item in items)
            {
                var affectingItem = item;
                if (IsAffectingItemCandidate(affectingItem))
                {
                    // One item can add several entries; for example, a BodyStyle item yields three
                    // in DependencyRule, for hands, face and arms.
                    var rulesInItem = facts.FindAll(factInstance => factInstance.affectingCategory == affectingItem.StoreItem.customizationStyle);

                    foreach (var rule in rulesInItem)
                    {
                        ExtendedFact extItem;
                        extItem.affectingItemInfo = affectingItem;
                        extItem.fact = rule;
                        finalFacts.Add(extItem);
                    }
                }
            }

            return finalFacts;
        }

        protected abstract void Apply(ItemInfo affectingStoreItem, ItemInfo dependentStoreItem, GameObject instanceBody);
        protected abstract List<Fact> GetFacts();

        /// <summary>
        /// The default tests need only IsEquipped; subclasses add Visible or other conditions.
        /// </summary>
        protected virtual bool IsAffectingItemCandidate(ItemInfo item)
        {
            return item.IsEquipped;
        }

        protected virtual bool IsDependentItemCandidate(ItemInfo item)
        {
            return item.IsEquipped;
        }
    }
}
