/*
 * Login payload: the status plus the session that later requests are signed with.
 */
namespace supervisionUI.Api.Response
{
    internal class LoginResponse : BaseResponse
    {
        public Session Session { get; set; }
    }
}
