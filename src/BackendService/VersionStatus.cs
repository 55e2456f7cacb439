/*
 * Three-way version check result: Latest, CanBeUsed or TooOld.
 */
namespace BackendService {
    public enum VersionStatus { Latest, CanBeUsed, TooOld }
}
