/*
 * Carries the header values that API calls share: caller identity, per-request processor
 * credentials, the request ID and the return-logs flag. The ServiceStack attributes on each
 * property document it as a named header. The type also holds the lane lock and the underlying web
 * request. ConvertTo turns this header data into a pipeline request DTO and then applies the
 * lane's host settings and test mode on top of it.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Extensions;
using TriPos.Shared.Web;
using TriPos.SelfHostService.swagger;
using TriPos.Pipeline.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using Extensions = TriPos.Api.Extensions.Extensions;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "request")]
    [ApiResponse(HttpStatusCode.OK, "Success")]
    public class ApiRequest : IRequestId, ILoggingRequest
    {
        /// <summary>
        /// Each header property is documented with ApiMember (header name, required flag, type) and
        /// a Parameters Max value. Nothing in this class checks values against these limits; they
        /// are metadata only.
        /// </summary>
        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-application-id", Description = "The ID of the business application.")]
        [Parameters(Max = "40")]
        public string ApplicationId { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-application-name", Description = "The name of the business application.")]
        [Parameters(Max = "50")]
        public string ApplicationName { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-application-version", Description = "The version of the business application.")]
        [Parameters(Max = "50")]
        public string ApplicationVersion { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-authorization", Description = "The authorization header.")]
        [Parameters(Max = "100")]
        public string AuthorizationSignature { get; set; }

        /// <summary>
        /// AcceptorId, AccountId and AccountToken are documented as a set of three. This class does
        /// not check whether none, some or all of them were supplied.
        /// </summary>
        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-express-acceptor-id", Description = "The Express acceptorId. If all three Express credentials are specified in the request headers, triPOS will use these credentials instead of the credentials in the triPOS.config for that request only.")]
        [Parameters(Max = "50", Description = "The Express acceptorId. If all three Express credentials are specified in the request headers, triPOS will use these credentials instead of the credentials in the triPOS.config for that request only.")]
        public string AcceptorId { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-express-account-id", Description = "The Express accountId. If all three Express credentials are specified in the request headers, triPOS will use these credentials instead of the credentials in the triPOS.config for that request only.")]
        [Parameters(Max = "10")]
        public string AccountId { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-express-account-token", Description = "The Express accountToken. If all three Express credentials are specified in the request headers, triPOS will use these credentials instead of the credentials in the triPOS.config for that request only.")]
        [Parameters(Max = "140")]
        public string AccountToken { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = true, DataType = "string", Name = "tp-request-id", Description = "A unique ID for this request. This value should be a UUID or GUID. <a href='../help/kb/requestid.html'>more&raquo;</a>")]
        [Parameters(Max = "32", Description = "A unique ID for this request. This value should be a UUID or GUID. <a href='../help/kb/requestid.html'>more&raquo;</a>")]
        public string RequestId { get; set; }

        /// <summary>
        /// Never throws. A null, empty or malformed RequestId gives Guid.Empty instead of a parse
        /// error. For example, "abc" yields Guid.Empty, while a 32-hex-digit value without dashes
        /// parses, because Guid.TryParse accepts that format. That format matches the documented
        /// Max of 32.
        /// </summary>
        public Guid RequestIdAsGuid
        {
            get
            {
                Guid requestId;

                return Guid.TryParse(RequestId, out requestId) ? requestId : Guid.Empty;
            }
        }

        /// <summary>
        /// LaneLock and Request have no ApiMember attribute, so they are not documented as headers.
        /// </summary>
        public ILaneLock LaneLock { get; set; }

        public IRequest Request { get; set; }

        [ApiMember(ParameterType = "header", IsRequired = false, DataType = "boolean", Name = "tp-return-logs", Description = "Set to true to have logs populated in the response.")]
        [Parameters(Max = "5", DefaultParam = "true", Description = "Set to true to have logs populated in the response.")]
        public bool ReturnLogs { get; set; }

        /// <summary>
        /// CtafObject is a plain flag with no ApiMember attribute, so it is not documented as a
        /// header.
        /// </summary>
        public bool CtafObject { get; set; }

        /// <summary>
        /// Order matters here. AutoMappingUtils first copies properties with matching names from
        /// this request. PopulateWith then copies the lane's Host settings over them, so host
        /// values win for any shared names. TestMode is assigned last so the application setting
        /// always decides it. laneConfig, its Host and its Application must be non-null, or this
        /// throws.
        /// </summary>
        public TRequest ConvertTo<TRequest>(LaneConfiguration laneConfig) where TRequest : RequestBaseDto
        {
            var request = AutoMappingUtils.ConvertTo<TRequest>(this);
            request.PopulateWith(laneConfig.Host);
            request.TestMode = laneConfig.Application.TestMode;
            return request;
        }
    }
}
