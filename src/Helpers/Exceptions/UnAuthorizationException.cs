/*
 * Carries a message that ExceptionMiddleware logs and returns with status 400.
 */
namespace AIAgentServer.Helpers.Exceptions
{
    public class UnAuthorizationException : Exception
    {
        public UnAuthorizationException(string message) : base(message)
        {

        }
    }
}
