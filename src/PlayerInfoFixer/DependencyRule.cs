/*
 * Rule that picks a mesh for each equipped, visible item in a dependent category, naming the mesh
 * after both that item and the equipped item in the affecting category, such as legs matched to
 * the shoes. The category pairs are built once in the static constructor. RuleBase.Run matches
 * items to these pairs and calls Apply.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PlayerInfoFixer
{
    class DependencyRule : RuleBase
    {
        private static List<Fact> dependencyFacts;

        static DependencyRule()
        {
            CreateDefaultDepencyCategories();
        }

        /// <summary>
        /// Seven pairs. BodyStyle affects hands, face and arms, and both HatStyle and HelmetStyle
        /// affect HairStyle. When two pairs share a dependent category, RuleBase uses the first one
        /// it collected, which follows inventory item order rather than this list.
        /// </summary>
        private static void CreateDefaultDepencyCategories()
        {
            dependencyFacts = new List<Fact>();

            Fact fact = new Fact();
            fact.affectingCategory = CustomizationStyle.ShoesStyle;
            fact.dependentCategory = CustomizationStyle.LegsStyle;
            Fact fact2 = new Fact();
            fact2.affectingCategory = CustomizationStyle.HatStyle;
            fact2.dependentCategory = CustomizationStyle.HairStyle;
            Fact fact3 = new Fact();
            fact3.affectingCategory = CustomizationStyle.HelmetStyle;
            fact3.dependentCategory = CustomizationStyle.HairStyle;
            Fact fact4 = new Fact();
            fact4.affectingCategory = CustomizationStyle.BodyStyle;
            fact4.dependentCategory = CustomizationStyle.HandsStyle;
            Fact fact5 = new Fact();
            fact5.affectingCategory = CustomizationStyle.BodyStyle;
            fact5.dependentCategory = CustomizationStyle.FaceStyle;
            Fact fact6 = new Fact();
            fact6.affectingCategory = CustomizationStyle.VestStyle;
            fact6.dependentCategory = CustomizationStyle.BodyBeltStyle;
            Fact fact7 = new Fact();
            fact7.affectingCategory = CustomizationStyle.BodyStyle;
            fact7.dependentCategory = CustomizationStyle.ArmsStyle;

            dependencyFacts.Add(fact);
            dependencyFacts.Add(fact2);
            dependencyFacts.Add(fact3);
            dependencyFacts.Add(fact4);
            dependencyFacts.Add(fact5);
            dependencyFacts.Add(fact6);
            dependencyFacts.Add(fact7);
        }

        /// <summary>
        /// With a none affecting item, the dependent keeps its own base mesh name. Otherwise the
        /// two base names are joined with an underscore, so dependent base A and affecting base B
        /// give A_B.
        /// </summary>
        private static string GetStoreItemCorrectMeshName(StoreItem affectingItem, StoreItem dependentItem)
        {
            if (Store.IsNoneItem(affectingItem))
                return StoreItemMesh.CalculateOriginalMeshName(dependentItem.PrefabName);
            return StoreItemMesh.CalculateOriginalMeshName(dependentItem.PrefabName) + "_" + StoreItemMesh.CalculateOriginalMeshName(affectingItem.PrefabName);
        }

        protected override void Apply(ItemInfo affectingStoreItem, ItemInfo dependentStoreItem, GameObject instanceBody)
        {
            string meshName = GetStoreItemCorrectMeshName(affectingStoreItem.StoreItem, dependentStoreItem.StoreItem);
            dependentStoreItem.SetActiveMesh(meshName);
        }

        protected override List<Fact> GetFacts()
        {
            return dependencyFacts;
        }

        /// <summary>
        /// Both sides must be equipped and visible, so a hidden item neither changes another item's
        /// mesh nor has its own mesh changed.
        /// </summary>
        protected override bool IsAffectingItemCandidate(ItemInfo item)
        {
            return item.IsEquipped && item.Visible;
        }

        protected override bool IsDependentItemCandidate(ItemInfo item)
        {
            return item.IsEquipped && item.Visible;
        }
    }
}
