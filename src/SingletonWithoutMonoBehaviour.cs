/// <summary>
/// Lazily creates one shared T on first Instance access: value types use default(T), and reference
/// types use new T().
/// </summary>
public class SingletonWithoutMonoBehaviour<T> where T : new() {
    static T instance;

    protected virtual void Init() {
    }

    public static T Instance {
        get {
            if (instance == null) {
                instance = (default(T) != null) ? default(T) : new T();
            }
            return instance;
        }
    }
}
