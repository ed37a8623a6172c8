namespace supervisionUI.IMobileDevice
{
    public class IMobileDeviceResult
    {
        public bool IsSuccess { get; }

        public string Message { get; }

        public IMobileDeviceResult(bool isSuccess, string message)
        {
            IsSuccess = isSuccess;
            Message = message;
        }
    }
}
