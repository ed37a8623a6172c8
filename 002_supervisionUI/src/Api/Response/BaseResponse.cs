/*
 * Status block that CallApiAsync checks before it deserializes any specific payload.
 */
using Newtonsoft.Json;

namespace supervisionUI.Api.Response
{
    internal class BaseResponse
    {
        [JsonProperty("Status")]
        public ApiResponseStatus status { get; set; }
    }
}
