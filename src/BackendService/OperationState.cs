/*
 * Lifecycle of an IAsyncOperation; NotStarted is first, so it is 0 and the default.
 */
namespace BackendService {
    public enum OperationState {NotStarted, Waiting, Success, Fail}
}
