/*
 * Player gender; Unknown is declared first, so it is 0 and the default value.
 */
namespace BackendService {
    public enum Gender {Unknown, Male, Female};
}
