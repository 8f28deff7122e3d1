using System;
using System.Collections;
using Extensions.Json;

namespace Cloud
{
    /// <summary>
    /// Sends the requests of the cloud actions.
    /// </summary>
    public abstract class Service
    {
        /// <summary>
        /// Sends one request (an object written as JSON); answered gets the result code and the
        /// service's answer (null on a transport failure) before the coroutine ends.
        /// </summary>
        public abstract IEnumerator Send(object request, float timeout, Action<E_HttpResultCode, JsonNode> answered);
    }
}
