// Stand-in for the quicksdk sign-in and payment SDK: the types its callbacks carry.
namespace quicksdk
{
    public class ErrorMsg
    {
        public string errMsg;
    }

    public class UserInfo
    {
        public string uid;
        public string userName;
        public string token;
    }

    public class PayResult
    {
        public string orderId;
        public string cpOrderId;
        public string extraParam;
    }
}
