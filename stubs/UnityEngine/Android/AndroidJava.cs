// Stands in for UnityEngine's AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable: calls go to the phone stand-in (UnityEngine.Android.Phone).
using System.Collections.Generic;
using UnityEngine.Android;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Phone.Construct(this, args);
        }

        internal AndroidJavaObject(string className, Dictionary<string, object> fields)
        {
            this.className = className;
            this.fields = fields;
        }

        public void Call(string methodName, params object[] args) => Phone.Call(this, methodName, args);

        public T Call<T>(string methodName, params object[] args) => (T) Phone.Call(this, methodName, args);

        public T CallStatic<T>(string methodName, params object[] args) => (T) Phone.CallStatic(className, methodName, args);

        public T GetStatic<T>(string fieldName) => (T) Phone.GetStatic(className, fieldName);

        internal string get(string field) => fields.TryGetValue(field, out var value) ? value as string : null;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// No class lookup happens here: this stub accepts any name, while Unity throws an
        /// AndroidJavaException when the Java class does not exist.
        /// </summary>
        public AndroidJavaClass(string className) : base(className, new Dictionary<string, object>())
        {
        }
    }
}
