/*
 * Carries a message that ExceptionMiddleware logs and returns with status 400.
 */
namespace AIAgentServer.Helpers.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {

        }
    }


}
