/*
 * Checks the dongle once per call and reports the outcome through one of five events; when asked,
 * a one-shot timer is started after the check, and its Elapsed raises DoTimerDogCheckEvent with
 * the signal time for a subscriber to act on.
 */
using System;
using System.Timers;
using AutoScale;
using WinSoftEncrypt;

namespace AutoScaleEncryptDogMtd
{
    /// <summary>
    /// 加密狗验证：登录、厂内试机、有效期，结果以事件通知；定时器按周期(分钟)重复验证
    /// </summary>
    public class AutoScaleEncrypt
    {
        public event Action<object> DogLoginFailEvent;
        public event Action<object> FactoryTestEvent;
        public event Action<object> ExpDateCheckFailEvent;
        public event Action<object> ExpDataPastEvent;
        public event Action<object> DogCheckPassEvent;
        public event Action<object> DoTimerDogCheckEvent;

        private readonly EncryptDog encryptDog = new EncryptDog();
        private readonly Timer timer;

        public AutoScaleEncrypt(int minutes)
        {
            // The period is minutes converted to milliseconds, e.g. 5 minutes gives 300000 ms.
            timer = new Timer(minutes * 60 * 1000);
            // With AutoReset off the timer fires once per Start, so periodic checking continues
            // only if each check restarts it.
            timer.AutoReset = false;
            timer.Elapsed += (s, e) => DoTimerDogCheckEvent?.Invoke(e.SignalTime);
        }

        /// <summary>
        /// 验证一次；isTimer 为 true 时验证后再开始一个周期
        /// </summary>
        public void AutoScaleEncryptDogCheck(bool isTimer)
        {
            EncryptDogStatus status = encryptDog.EncryptDogCheck(1, 1);
            if (status != EncryptDogStatus.StatusOK)
            {
                DogLoginFailEvent?.Invoke(status);
                // Returning here also skips the timer restart, so a failed login ends the periodic
                // cycle even when isTimer is true.
                return;
            }
            if (encryptDog.CheckFactoryTest())
            {
                FactoryTestEvent?.Invoke(true);
            }
            else
            {
                // expDay starts at -1; zero days left counts as a pass, and only negative values
                // raise ExpDataPastEvent.
                int expDay = -1;
                status = EncryptDog.GetExpDateDays(2, ref expDay);
                if (status != EncryptDogStatus.StatusOK)
                {
                    ExpDateCheckFailEvent?.Invoke(status);
                }
                else if (expDay < 0)
                {
                    ExpDataPastEvent?.Invoke(expDay);
                }
                else
                {
                    DogCheckPassEvent?.Invoke(expDay);
                }
            }
            if (isTimer)
            {
                timer.Start();
            }
        }

        public string GetExpiryDate()
        {
            return encryptDog.GetExpiryDate();
        }

        public bool CheckFactoryTest()
        {
            return encryptDog.CheckFactoryTest();
        }
    }
}
