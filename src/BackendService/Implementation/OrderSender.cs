/*
 * Sends one Order over the server WebSocket and waits for the reply that carries the same ID. A
 * callback registered with the server under that ID captures the reply and is removed when the
 * exchange ends. A failed send, a disconnect or the order timeout from ServerHelper fails the
 * operation; on success the reply is exposed as ResponseOrder.
 */
using System;
using System.Collections;
using SystematicDiligence;
using UnityEngine;

namespace BackendService.Implementation
{
    public class OrderSender : Operation
    {
        private Order order;
        
        public OrderSender(Order order)
        {
            this.order = order;
        }

        public OrderSender(Service service, Command command, object data = null)
        {
            order = Order.CreateNew(service, command, data);
        }

        public Order ResponseOrder { get; private set; }

        protected override IEnumerator MainRoutine()
        {
            WebSocket ws = Server.ServerSingleton.WebSocket;

            Order responseOrder = null;

            Server.ServerSingleton.AddOrderCallback(order.ID, ord =>
            {
                responseOrder = ord;
            });

            try
            {
                // Authentication orders log only their ID, which keeps the credentials out of the
                // log.
                Debug.Log("Sending Order:" + (order.Command == Command.SocketsAuthenticate ? order.ID : order.ToJson()));
                bool? sendResult = null;
                ws.SendAsync(order.ToJson(), result =>
                {
                    sendResult = result;
                });
                // WaitUntil can also end on disconnect or timeout, so the flag may still be unset
                // here, and that counts as a send failure.
                yield return WaitUntil(() => sendResult.HasValue);
                if (!sendResult.HasValue || !sendResult.Value)
                {
                    FinalizeExecution(OperationState.Fail, new Exception("Error Sending Data"));
                    yield break;
                }

                yield return WaitUntil(() => responseOrder != null);

                if (responseOrder != null)
                {
                    Debug.Log("Received Response:" + responseOrder.ToJson());
                }
                else
                {
                    Debug.Log(String.Format("Couldn't Receive Response for Order ID:{0}!", order.ID));
                }
            }
            finally
            {
                // Runs on every exit from the try, including the early yield break after a send
                // failure.
                Server.ServerSingleton.ClearOrderCallback(order.ID);
            }
            if (responseOrder == null)
            {
                FinalizeExecution(OperationState.Fail, new Exception("Error Receiving Response!"));
                yield break;
            }

            ResponseOrder = responseOrder;

            FinalizeExecution(OperationState.Success);
        }

        /// <summary>
        /// Polls each frame until the condition holds, the server disconnects or
        /// ServerHelper.OrderTimeoutMilliSeconds elapses, whichever comes first.
        /// </summary>
        private IEnumerator WaitUntil(Func<bool> doneExp)
        {
            var startTime = DateTime.Now;

            while (Server.ServerSingleton.IsConnected && !doneExp() && (DateTime.Now - startTime).TotalMilliseconds < ServerHelper.OrderTimeoutMilliSeconds)
            {
                yield return null;
            }
        }
    }
}
