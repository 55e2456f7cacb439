// Stands in for the ConcurrentQueue<T> that the game's "SystematicDiligence" library brought along:
// Server.cs uses ConcurrentQueue<T> with only `using SystematicDiligence;`. It is the BCL queue.
namespace SystematicDiligence
{
	public class ConcurrentQueue<T> : System.Collections.Concurrent.ConcurrentQueue<T> { }
}
