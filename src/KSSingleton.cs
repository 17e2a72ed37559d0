/// <summary>
/// Lazily creates one shared T for each type argument on the first Instance read; double-checked
/// locking makes concurrent first reads construct it once.
/// </summary>
public class KSSingleton<T> where T : new() {

    private static T _Instance;
    private static readonly object _InstanceLock = new object();

    public static T Instance {
        get {

            if ( KSSingleton<T>._Instance == null ) {

                lock ( KSSingleton<T>._InstanceLock ) {
                        if ( KSSingleton<T>._Instance == null ) {
                            KSSingleton<T>._Instance = new T();
                        }
                    }
            }
            return KSSingleton<T>._Instance;
        }
    }

}
