using System;

#if NET20
using Microsoft.Win32;  //registry prace
#endif

namespace ZalviTo {
    /// <summary>
    /// registr -> HKEY_CURRENT_USER\\Software\\{company}\\{product} ...
    /// </summary>
    /// <example>HKEY_CURRENT_USER\\Software\\{company}\\{product}</example>
    public class NLRegs : ZalvitoExceptions
    {
        #region registry

        private Microsoft.Win32.RegistryKey nowRegKey;
        
        /// <summary>
        /// cesta v registru, napr. Software\{company}\{product}
        /// </summary>
        private string regApp;
        #endregion

        /// <summary>
        /// registry access
        /// </summary>
        public NLRegs() { }
        /// <summary>
        /// registry access
        /// </summary>
        public NLRegs(string regApp)
        {
            this.regApp = regApp;
        }


        /// <summary>
        /// vytvori cestu v registru: Software\\{company}\\{product}
        /// </summary>     
        public void CreateRegPath(string company, string product)
        {
            this.regApp = string.Format(@"Software\{0}\{1}", company, product);
        }
        /// <summary>
        /// vraci RegistryKey pro zadanou cestu (bez ohledu na predchozi probihajici akce) !!!
        /// </summary>
        Microsoft.Win32.RegistryKey GetRegKey(string regApp, bool forWrite)
        {
            //vznikne HKEY_CURRENT_USER\{regApp}

            Microsoft.Win32.RegistryKey goodRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regApp, forWrite);
            if (goodRegKey == null)
            {
                goodRegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regApp);
            }
            return goodRegKey;
        }
        /// <summary>
        /// Save one key to registry
        /// </summary>
        public void SaveReg(string key, object val)
        {
            nowRegKey = this.GetRegKey(this.regApp, true);
            nowRegKey.SetValue(key, val.ToString());
        }

        /// <summary>
        /// load from registry - create automatically
        /// </summary>
        public string LoadReg(string key)
        {
            ZalvitoExceptions.EXC_Clear();
            nowRegKey = this.GetRegKey(this.regApp, false);
            string res = string.Empty;
            try
            {
                res = nowRegKey.GetValue(key).ToString();
            }
            catch (Exception exc)
            {
                ZalvitoExceptions.EXC_Save(exc);
            }

            return res;
        }
        /// <summary>
        /// load from registry - create automatically
        /// </summary>
        public string LoadReg(string key, string defaultVal)
        {
            string res = LoadReg(key);
            if (string.IsNullOrEmpty(res)) res = defaultVal;
            return res;
        }


    }
}
