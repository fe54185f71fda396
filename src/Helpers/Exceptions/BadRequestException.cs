/*
 * Carries a message that ExceptionMiddleware logs and returns with status 400.
 */
namespace AIAgentServer.Helpers.Exceptions
{
    public class BadRequestException : Exception
    {
        public BadRequestException(string message)
            : base(message)
        {

        }
    }


}
