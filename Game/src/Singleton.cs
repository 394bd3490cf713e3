using UnityEngine;

// Generifica
public class Singleton<Instance> : MonoBehaviour where Instance : Singleton<Instance>
{
    // Istanza statica
    public static Instance instance;

    // Definisce se è rischiesta la persistenza dell'oggetto tra le scene
    public bool isPersistant = false;

    /// <summary>
    /// Subclasses that override Awake must call this base to register the instance.
    /// </summary>
    public virtual void Awake()
    {
        if (isPersistant)
        {
            // Se non ci sono riferimenti a un oggetto singleton
            if (!instance)
            {
                // Ottiene il riferimento all'oggetto
                instance = this as Instance;
            }
            else
            {
                // Cancella gli eventuali duplicati
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Without persistence, the instance that ran Awake last replaces the reference.
            instance = this as Instance;
        }
    }
}
