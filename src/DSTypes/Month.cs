/*
 * Zero-based months: (int)Month.JAN is 0 and (int)Month.DEC is 11.
 */
namespace DSTypes {
    public enum Month { JAN, FEB, MAR, APR, MAY, JUN, JUL, AUG, SEP, OCT, NOV, DEC };
}
