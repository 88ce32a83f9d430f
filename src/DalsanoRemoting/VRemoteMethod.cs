using System;
using System.Collections.Generic;
using System.Text;

namespace ZalviTo.DalsanoRemoting
{
    /// <summary>
    /// Base method for serializing and sending to remote procedure call
    /// override this method and MethodOnServer for remote interpretation
    /// form example client.GetSomeStringValue:
    /// 
    /// GetSomeStringValue inherit from VRemoteMethod  
    /// then:    myClien.CallMethodResult(GetSomeStringValue,ptrDataUrl)
    /// 
    /// in MethodOnServer override base method and make when MethodOnServer sets client inherit method, call target remote procedure 
    /// </summary>
    [Serializable]
    public abstract class VRemoteMethod
    {
        public String Method = null;
        public VRemoteParameters Parameters;

        public Object Object = null;
        public Object Result = null;
        
        public String ExceptionMessage = null;
        public String Message = null;

        /// <summary>
        /// ResponseTime and ResponseDelayMs are set only by the client after a readable response;
        /// the parameter constructor marks them MinValue and -1.
        /// </summary>
        public DateTime ResponseTime;
        public Int32 ResponseDelayMs;

        /// <summary>
        /// Return errror string - data not found alike
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static String GetErrorUnknownMethod(String method)
        {
            // GetErrorUnknownMethod("Foo") returns "!UnknownMethod: [Foo]".
            return String.Format("!UnknownMethod: [{0}]", method);
        }

        /// <summary>
        /// Parameters is non-null after either constructor; here ResponseDelayMs stays 0, not -1.
        /// </summary>
        public VRemoteMethod()
        {
            this.Parameters = new VRemoteParameters();
        }

        public VRemoteMethod(String method, Object obj, VRemoteParameters pars = null)
            : this()
        {
            Method = method;
            Object = obj;
            Result = null;

            this.ResponseTime = DateTime.MinValue;
            this.ResponseDelayMs = -1;

            if (pars != null)
            {
                // AddRange copies references, so the VRemoteParameter objects in pars are shared
                // with this method.
                this.Parameters.AddRange(pars);
            }            
        }

        /// <summary>
        /// Override this method and compare string method name in parameter
        /// if request method is equal to method param, start this method call remote procedure  
        /// </summary>
        /// <param name="methodName">incoming method request</param>
        /// <returns></returns>
        public virtual VRemoteMethod MethodOnServer(String methodName)
        {
            return null; // base method - not override!
        }

        /// <summary>
        /// Remove all pars which has input type, leaves pars only with return values
        /// </summary>
        internal void OptimizeReturnPars()
        {
            if (Parameters == null || Parameters.Count == 0)
            {
                return;
            }
            VRemoteParameters removes = null;
            foreach (VRemoteParameter item in this.Parameters)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.CallType == TypeByVal.Default)
                {
                    if (removes == null)
                    {
                        removes = new VRemoteParameters();
                    }
                    removes.Add(item);
                }
            }
            if (removes == null)
            {
                return;
            }
            foreach (VRemoteParameter item in removes)
            {
                // Removal is by name, case-insensitive, and takes the first match.
                Parameters.RemoveParameter(item.Name);
            }
        }
        #region pars manager

        /// <summary>
        /// clear all parameters
        /// </summary>
        public void ClearPars()
        {
            if (Parameters == null)
            {
                this.Parameters = new VRemoteParameters();
            }
            Parameters.Clear();
        }

        /// <summary>
        /// set DEFAULT parameters value, all pars must be set before def=call (ALL parameters set TO DEF=CALL !)
        /// method is willing for return values
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="call">call type of parameter</param>
        /// <returns></returns>
        public VRemoteParameter AddPar(String name, Object value, Type type = null, TypeByVal call = TypeByVal.Default)
        {
            // For an existing name (any case) this overwrites Value and CallType, and Type only
            // when type is non-null.
            return Parameters.AddParameter(name, value, type, call);
        }
        public VRemoteParameter SetPar(String name, Object value)
        {
            // Only updates an existing parameter; an unknown name returns null and adds nothing.
            return Parameters.SetParameter(name, value);
        }
        /// <summary>
        /// return parameter by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public String GetPar(String name, String default_value= "")
        {
            // The lookup passes no default, so a missing name reaches PString as null together
            // with default_value.
            return NLConvs.PString( this.GetPar_Object(name), default_value);            
        }

        public Object GetPar_Object(String name, object default_value = null)
        {
            if (String.IsNullOrEmpty(name))
            {
                // An empty name returns null even when default_value is given.
                return null;
            }
            return Parameters.GetParameter(name, default_value);
        }

        public Int32 GetPar_Int(String name, Int32 default_value = 0)
        {
            return NLConvs.PInt(this.GetPar_Object(name), default_value);
        }

        public DateTime GetPar_DateTime(String name, DateTime? default_value = null)
        {
            if (default_value == null)
            {
                // A DateTime cannot be a constant default, so null stands for DateTime.MinValue.
                default_value = DateTime.MinValue;
            }
            return NLConvs.PDateTime(this.GetPar_Object(name), default_value.Value);
        }

        public Boolean GetPar_Bool(String name, Boolean default_value = false)
        {
            return NLConvs.PBool(this.GetPar_Object(name), default_value);
        } 
        #endregion


        public override string ToString()
        {
            return String.Format("[{0}], Pars={1}",this.Method, this.Parameters.ToString());
        }
    }
    /// <summary>
    /// one standard remote procedure parameter
    /// </summary>
    [Serializable]
    public class VRemoteParameter
    {
        public String Name;
        public Object Value;
        /// <summary>
        /// Type is not written to XML, so after crossing the wire it is null; only Name, Value and
        /// CallType travel.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Type Type;
        public TypeByVal CallType;

        public VRemoteParameter() { }
        public VRemoteParameter(String name, Type Type=null, TypeByVal call = TypeByVal.Default)
        {
            this.Name = name;
            this.Type = Type;
            this.CallType = call;
        }

        /// <summary>
        /// Lookups compare this lower-cased form; a null or empty name yields "", never null.
        /// </summary>
        public String GetNameLower
        {
            get
            {
                if (String.IsNullOrEmpty(Name))
                {
                    return String.Empty;
                }
                return Name.ToLower();
            }
        }

        public override string ToString()
        {
            // Value is cut to 200 characters for display.
            return String.Format("{0} [{1}, {2}]: {3}", this.Name, this.Type, this.CallType, NLTexts.StringCut(NLConvs.PString(this.Value), 200, " ...", false) );
        }
    }
    /// <summary>
    /// list of remote procedure paramters
    /// </summary>
    [Serializable]
    public class VRemoteParameters : List<VRemoteParameter>
    {
        public VRemoteParameters()
        {

        }  

        private VRemoteParameter getExists(String name)
        {
            // name must be non-null; the public callers check it first. ToLower uses the current
            // culture.
            String lowname = name.ToLower();
            foreach ( VRemoteParameter item in this)
            {
                if (item.GetNameLower == lowname)
                {
                    return item;
                }
            }
            return null;
        }

        public Boolean ExistsParameter( String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }
            return getExists(name) != null;
        }

        public VRemoteParameter AddParameter(String name, Object value, Type type = null, TypeByVal call = TypeByVal.Default)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }
            // Names are unique case-insensitively: adding "ID" after "Id" updates the existing
            // entry and keeps its spelling.
            VRemoteParameter par = this.getExists(name);
            if (par != null)
            {
                par.Value = value;
                par.CallType = call;
                if (type != null)
                {
                    par.Type = type;
                }
            }
            else
            {
                par = new VRemoteParameter(name, type, call);
                par.Value = value;
                this.Add(par);
            }


            return par;
        }

        public VRemoteParameter SetParameter(String name, Object value)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }
            VRemoteParameter par = getExists(name);
            if (par == null)
            {
                return null;
            }
            par.Value = value;
            return par;
        }

        public Object GetParameter( String name, Object default_value = null)
        {
            if (String.IsNullOrEmpty(name))
            {
                return default_value;
            }

            VRemoteParameter par = getExists(name);
            if (par == null)
            {
                return default_value;
            }

            return par.Value;
        }

        public Boolean RemoveParameter(String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }

            VRemoteParameter par = getExists(name);
            if (par == null)
            {
                return false;
            }

            base.Remove(par);
            return true;
        }

        public override string ToString()
        {
            StringBuilder strb = new StringBuilder();
            
            foreach (VRemoteParameter item in this)
            {
                strb.AppendFormat("{0} [{1}, {2}], ", item.Name, item.Type, item.CallType);
            }
            // Drops the trailing ", " separator.
            NLTexts.RemoveIfEnd(ref strb, ", ");
            return strb.ToString();
        }
    }
}
