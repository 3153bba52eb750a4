/*
 * Queries a hardware dongle through WinSoftEncrypt's EncryptDogAPI. Each check logs in to a
 * feature, reads or compares data, then logs out when a handle exists. It turns failures into
 * false, a sentinel string or a status value instead of throwing. CheckFactoryTest,
 * EncryptDogCheck and DogLogin share the dogAPI object created in the constructor and replace its
 * handle and status on every call. GetExpiryDate and the static GetExpDateDays each create their
 * own API object.
 */
using System;

using WinSoftEncrypt;
using FilesOperation;
namespace AutoScale
{
    public class EncryptDog
    {
        public EncryptDog()
        {
            // One API object, shared by CheckFactoryTest, EncryptDogCheck and DogLogin.
            dogAPI = new EncryptDogAPI();
        }

        public bool CheckFactoryTest()
        {
            bool result = false;
            try
            {
                // Logs in to feature 1 and, on success, reads data file 2.
                this.dogAPI.EncryptDog = this.dogAPI.Login(1);
                if (this.dogAPI.EncryptDogStatus == EncryptDogStatus.StatusOK && this.dogAPI.EncryptDog != null && this.dogAPI.EncryptDog.IsLoggedIn())
                {
                    string strFactoryTest = this.dogAPI.ReadDataFile(this.dogAPI.EncryptDog, 2);
                    if ((this.dogAPI.EncryptDogStatus == EncryptDogStatus.StatusOK) && !string.IsNullOrWhiteSpace(strFactoryTest))
                    {
                        // Only the exact text "Y" counts as passing; any other non-blank value
                        // gives false.
                        result = strFactoryTest == "Y" ? true : false;
                    }
                }
                // Logout runs whenever a handle exists, even if the login status or the read
                // failed.
                if (this.dogAPI.EncryptDog != null)
                {
                    this.dogAPI.Logout(this.dogAPI.EncryptDog);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 加密狗有效期验证
        /// </summary>
        /// <returns>是否在使用期内</returns>
        public bool CheckExpiryDate()
        {
            // Checks feature 2. It fails when GetExpDateDays returns a non-OK status or no days are
            // left (zero or a negative count).
            bool result = false;
            try
            {
                int expDay = -1;
                if (EncryptDog.GetExpDateDays(2, ref expDay) == EncryptDogStatus.StatusOK)
                {
                    if (expDay > 0)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
            return result;
        }

        public string GetExpiryDate()
        {
            // Returns the feature date text from feature 2. It returns "1" when logged in but the
            // dongle gives no date, and "-1" when login fails. An exception leaves the empty
            // string.
            string result ="";
            try
            {
                // Uses its own API object, so the shared dogAPI is left untouched.
                EncryptDogAPI dogAPI2 = new EncryptDogAPI();
                dogAPI2.EncryptDog = dogAPI2.Login(2);
                if (dogAPI2.EncryptDog != null && dogAPI2.EncryptDog.IsLoggedIn())
                {
                    string date = dogAPI2.GetDogFeatureDate(dogAPI2.EncryptDog);
                    if (!string.IsNullOrWhiteSpace(date))
                    {
                        result = date;
                    }
                    else
                    {
                        result = "1";
                    }
                }
                else
                {
                    result = "-1";
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
            return result;
        }

        /// <summary>
        /// 加密狗登录验证
        /// </summary>
        /// <returns></returns>
        public bool DogLogin()
        {
            bool result = false;
            try
            {
                // Checks feature 1 with data file 1. Any status other than StatusOK gives false,
                // including the 9999 value that EncryptDogCheck returns for a mismatch or
                // exception.
                if (EncryptDogCheck(1, 1) == EncryptDogStatus.StatusOK)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 加密狗验证
        /// </summary>
        /// <param name="FeatureID">模块ID</param>
        /// <param name="DataFileID">数据文件索引</param>
        /// <returns></returns>
        public EncryptDogStatus EncryptDogCheck(int FeatureID,  int DataFileID)
        {
            // Replaced below by the API's status after login, so a failed login returns whatever
            // status Login set.
            EncryptDogStatus result = EncryptDogStatus.StatusOK;
            try
            {
                string strOriginPass = "pzyJnDox4r665MVNI8ZTdg==";
                string strEncryptDogPass =string.Empty;
                string strDecryptPass = string.Empty;
                string strDisEncryptPass = string.Empty;
                dogAPI.EncryptDog = dogAPI.Login(FeatureID);
                if (dogAPI.EncryptDogStatus == EncryptDogStatus.StatusOK && dogAPI.EncryptDog != null && dogAPI.EncryptDog.IsLoggedIn())
                {
                    // Two-way check: the dongle's decryption of the constant must equal the data
                    // file, and its encryption of the data file must equal the constant.
                    strDisEncryptPass = dogAPI.DecryptData(dogAPI.EncryptDog, strOriginPass); // 解密
                    strEncryptDogPass = dogAPI.ReadDataFile(dogAPI.EncryptDog, DataFileID); //读取数据文件
                    if ((dogAPI.EncryptDogStatus == EncryptDogStatus.StatusOK) && !string.IsNullOrWhiteSpace(strEncryptDogPass))
                    {
                        // Skipped when the read fails or returns blank. strDecryptPass then stays
                        // empty, so the comparison below fails and the status becomes 9999.
                        strDecryptPass = dogAPI.EncryptData(dogAPI.EncryptDog, strEncryptDogPass);//加密
                    }                    
                    if (!strDecryptPass.Equals(strOriginPass) || !strEncryptDogPass.Equals(strDisEncryptPass))
                    {
                        dogAPI.EncryptDogStatus = (EncryptDogStatus)9999;
                    }

                }
                // Taken before Logout runs, so the status returned is the one from the check.
                result = dogAPI.EncryptDogStatus;
                if (dogAPI.EncryptDog != null)
                    dogAPI.Logout(dogAPI.EncryptDog);
                
            }
            catch (Exception)
            {
                // Any exception still logs out a held handle and returns 9999.
                if (dogAPI.EncryptDog != null)
                    dogAPI.Logout(dogAPI.EncryptDog);
                result = (EncryptDogStatus)9999;
            }
            return result;
        }

        /// <summary>
        /// 加密狗有效期验证
        /// </summary>
        /// <param name="FeatureID">模块ID</param>
        /// <param name="expDay">剩余天数</param>
        /// <returns></returns>
        public static EncryptDogStatus GetExpDateDays(int FeatureID, ref int expDay)
        {
            EncryptDogStatus result = EncryptDogStatus.StatusOK;
            // Static, so each call makes and logs out its own API object.
            EncryptDogAPI dogAPI = new EncryptDogAPI();
            try
            {              
                dogAPI.EncryptDog = dogAPI.Login(FeatureID);
                // Unlike EncryptDogCheck, this tests only the handle after Login and not
                // EncryptDogStatus.
                if (dogAPI.EncryptDog != null && dogAPI.EncryptDog.IsLoggedIn())
                {
                    string strExpDate = dogAPI.GetDogFeatureDate(dogAPI.EncryptDog);
                    // A blank feature date returns StatusOK with expDay unchanged. CheckExpiryDate
                    // passes -1, so it then reports false.
                    if (!string.IsNullOrWhiteSpace(strExpDate))
                    {
                        string strGetTime = dogAPI.GetDogTime(dogAPI.EncryptDog);
                        if ((dogAPI.EncryptDogStatus == EncryptDogStatus.StatusOK) && !string.IsNullOrWhiteSpace(strGetTime))
                        {
                            // Parsing uses the current culture. Text it cannot read throws and
                            // ends in the 9999 result.
                            DateTime ExpDate = Convert.ToDateTime(strExpDate);
                            // The dongle time is cut to midnight by formatting and parsing it
                            // again. Example, with an expiry text that has no time of day: at
                            // 15:30 three days before expiry the span is exactly 3 days, so expDay
                            // is 3. Without the cut the span would be 2 days 8.5 hours, and Days
                            // would give 2.
                            DateTime GetTime = Convert.ToDateTime(Convert.ToDateTime(strGetTime).ToString("yyyy-MM-dd"));
                            TimeSpan ExpTimeSpan = ExpDate - GetTime;
                            expDay = ExpTimeSpan.Days;
                        }
                        else
                            result = dogAPI.EncryptDogStatus;
                    }
                }
                else
                    result = dogAPI.EncryptDogStatus;
                if (dogAPI.EncryptDog != null)
                    dogAPI.Logout(dogAPI.EncryptDog);         
            }
            catch 
            {
                if (dogAPI.EncryptDog != null)
                    dogAPI.Logout(dogAPI.EncryptDog);
                result = (EncryptDogStatus)9999;
            }
            return result;
        }

        //白名单机器码
        public static string[] NBCodes = new string[] { "9E06C701-53C8-11CB-A96E-A19063A2AB9A"
                                                        , "9A7B-1C1D-BBF5-A91E-E30F-A924-A926-0735"
                                                        , "93BC-DFE2-EAEF-FBC3-E6FF-39D1-3B60-4F23"
                                                        , "DC01EC01-53C4-11CB-A8D0-F7974BA934DA"
                                                        , "EB3E-DBCB-8313-ED39-D323-793E-F1F5-9D78"
                                                        , "1777E581-54AD-11CB-B51C-B5A6F6E660BB"
                                                        , "4C4C4544-0034-5A10-8033-C6C04F5A5931"
                                                        , "39DE1481-5455-11CB-9F65-A979F9D5BEBE"
                                                        , "CD64CEE1-8F29-11DE-946C-818D8A02FDE3"
                                                        , "554C1E01-545B-11CB-B4D4-80903495553F"};


        /// <summary>
        /// Reused across calls: each call replaces EncryptDog and its status, so overlapping calls
        /// on one instance would mix their logins.
        /// </summary>
        private WinSoftEncrypt.EncryptDogAPI dogAPI;
    }
}
