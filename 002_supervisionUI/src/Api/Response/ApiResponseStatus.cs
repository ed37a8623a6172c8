/*
 * Response status; CallApiAsync parses the code and treats any value other than zero as failure.
 */
namespace supervisionUI.Api.Response
{
    internal class ApiResponseStatus
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}
