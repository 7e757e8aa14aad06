// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GSTypedRequest: the base of every request, which Send hands to GS
// to be answered on a later frame.
using System;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
	{
		protected GSRequestData request = new GSRequestData();
		readonly Func<GSData, TResponse> responseOf;

		protected GSTypedRequest(string requestType, Func<GSData, TResponse> responseOf)
		{
			request.Add("@class", requestType);
			this.responseOf = responseOf;
		}

		protected TRequest Set(string name, object value)
		{
			request.Add(name, value);
			return (TRequest)this;
		}

		public TRequest SetDurable(bool durable)
		{
			return (TRequest)this;
		}

		/// <summary> The callback gets the response with or without errors. </summary>
		public void Send(Action<TResponse> callback)
		{
			Send(callback, callback);
		}

		public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
		{
			GS.Send(request, (GSData data) =>
			{
				TResponse response = responseOf(data);
				Action<TResponse> callback = response.HasErrors ? errorCallback : successCallback;
				if (callback != null)
					callback(response);
			});
		}
	}
}
