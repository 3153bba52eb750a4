/*
 * Exposes a single query whose answer is fixed at false.
 */
namespace EncryptDogCancel
{
    /// <summary>
    /// 取消加密狗：只有不带加密狗发行的版本才取消验证，本版本要求加密狗
    /// </summary>
    public class EncryptDogCancel
    {
        public bool ISEncrypt()
        {
            return false;
        }
    }
}
