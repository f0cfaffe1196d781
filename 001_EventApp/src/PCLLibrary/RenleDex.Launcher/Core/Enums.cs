/*
 * Lists three device kinds: iPhone, web and Android FCM.
 */
namespace EventApp.Core.Model
{
    public enum DeviceType
    {
        IPhone,
        Web,
        AndroidFCM
    }
  
}
