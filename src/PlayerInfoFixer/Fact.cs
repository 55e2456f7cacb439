/*
 * Pairs a customization category with another category that depends on it.
 */
namespace PlayerInfoFixer {
    struct Fact {
        public CustomizationStyle affectingCategory;
        public CustomizationStyle dependentCategory;
    }
}
