/*
 * Sends web module protobuf requests over HTTP through the base proto client, stamping each
 * request with a transaction id and a session before it is sent.
 */
using System;
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Tools;
using SolreTec.Internal.Proto.GalleNo;
using UniRx.Toolkit;

namespace SolreTec.WebInternal
{
	public class HttpWebClient : HttpProtoClient<PWebModuleRequest, PWebModuleResponse>
	{
		private string _session;

        public HttpWebClient(HttpConfig config, ILog logger, string session, bool cancelAllOnSceneChange = false) : base(
			config, 
			logger,
			new SimplePacker<PWebModuleRequest>(), 
			new SimpleUnPacker<PWebModuleResponse>(),
			cancelAllOnSceneChange
		)
        {
			_session = session;
        }

        protected override PWebModuleRequest Prepare(PWebModuleRequest request)
        {
	        // Values the caller already set are kept. Only missing ones get a fresh GUID or the
	        // session given at construction.
	        if (string.IsNullOrEmpty(request.Trx))
		        request.Trx = Guid.NewGuid().ToString();
	        if (string.IsNullOrEmpty(request.Session))
		        request.Session = _session;
	        return base.Prepare(request);
        }

        /// <summary>
        /// Marks the response through its IsExpired field.
        /// </summary>
        protected override void SetExpiredStatus(PWebModuleResponse response)
        {
	        response.IsExpired = true;
        }
	}
}
