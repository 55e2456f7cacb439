/*
 * One-to-one chat room: an IRoom that also exposes the other participant's username.
 */
namespace BackendService.Chat {
    public interface IPrivateRoom : IRoom {
        CaseInsensetiveString OtherUsername { get; }        
    }
}
