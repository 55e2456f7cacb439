/*
 * Base for social operations whose result is an account: ReturnValue reports ReturnValueAccount,
 * which subclasses set before finalizing with success.
 */
using UnityEngine;


namespace BackendService.Implementation.Social
{
	public abstract class SocialOperation : Operation
	{
		#region Constructor
		protected SocialOperation()
		{
		}
		#endregion

        #region IOperation
        public override object ReturnValue { get { return ReturnValueAccount; } }
        #endregion

        #region Data

        public SocialAccount ReturnValueAccount { get; protected set; }
		#endregion
	}
}
