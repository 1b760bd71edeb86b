// Stand-in for UnityEngine.AndroidJavaClass and AndroidJavaObject (device stand-in): the Android device is not
// here. Each call logs and answers its type's default; a Java object answer is another such stand-in object, so a
// chain of calls goes on logging instead of failing.
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName + "()");
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Answer<object>(methodName + "()");
        }

        public void Dispose()
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName + "()");
        }

        T Answer<T>(string member)
        {
            Debug.Log("Android (no device here): " + className + "." + member);
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
