// Stand-in for the USB licence dongle's API (WinSoftEncrypt), which is a device and can't be had
// here. It behaves as a machine with no dongle plugged in: every login fails with NoDongle, so every
// licence check of the program fails the way its code says. It holds no key and no data.
namespace WinSoftEncrypt
{
    /// <summary>
    /// 加密狗状态
    /// </summary>
    public enum EncryptDogStatus
    {
        StatusOK = 0,
        NoDongle = 7
    }

    /// <summary>
    /// 加密狗登录句柄
    /// </summary>
    public class EncryptDogHandle
    {
        public bool IsLoggedIn()
        {
            return false;
        }
    }

    /// <summary>
    /// 加密狗接口：没有加密狗，登录得到 null，状态为 NoDongle
    /// </summary>
    public class EncryptDogAPI
    {
        public EncryptDogHandle EncryptDog { get; set; }

        public EncryptDogStatus EncryptDogStatus { get; set; }

        public EncryptDogHandle Login(int featureId)
        {
            EncryptDogStatus = EncryptDogStatus.NoDongle;
            return null;
        }

        public void Logout(EncryptDogHandle handle)
        {
        }

        public string ReadDataFile(EncryptDogHandle handle, int fileId)
        {
            EncryptDogStatus = EncryptDogStatus.NoDongle;
            return string.Empty;
        }

        public string EncryptData(EncryptDogHandle handle, string data)
        {
            EncryptDogStatus = EncryptDogStatus.NoDongle;
            return string.Empty;
        }

        public string DecryptData(EncryptDogHandle handle, string data)
        {
            EncryptDogStatus = EncryptDogStatus.NoDongle;
            return string.Empty;
        }

        public string GetDogFeatureDate(EncryptDogHandle handle)
        {
            EncryptDogStatus = EncryptDogStatus.NoDongle;
            return string.Empty;
        }

        public string GetDogTime(EncryptDogHandle handle)
        {
            EncryptDogStatus = EncryptDogStatus.NoDongle;
            return string.Empty;
        }
    }
}
