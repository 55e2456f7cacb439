/*
 * One-based months: JAN is set to 1, so (int)Months.MAR is 3 and DEC is 12.
 */
namespace HelperTypes {
    public enum Months { JAN = 1, FEB, MAR, APR, MAY, JUN, JUL, AUG, SEP, OCT, NOV, DEC};
}
