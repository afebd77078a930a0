// Stand-in for the Bitrave Azure Mobile Services plug-in's response types.
namespace Bitrave.Azure
{
    public enum AzureResponseStatus
    {
        OK,
        Success = OK,
    }

    public class AzureResponse<T>
    {
        public AzureResponse(AzureResponseStatus status, T responseData) { Status = status; ResponseData = responseData; }
        public AzureResponseStatus Status { get; private set; }
        public T ResponseData { get; private set; }
    }
}
