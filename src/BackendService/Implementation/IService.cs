/*
 * Backend service contract with one entry point that processes an Order.
 */
namespace BackendService.Implementation {
    public interface IService {
        void ProcessOrder(Order order);
    }
}
