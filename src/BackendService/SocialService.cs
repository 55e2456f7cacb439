/*
 * Social networks that accounts, friends and shares can belong to.
 */
namespace BackendService {
    public enum SocialService { Twitter, Instagram, Facebook }
}
