using UnityEngine;

/// @brief Base class for AkTrigger implementations.
/// Derive from this class to implement a new custom Trigger.
/// \akwarning
/// Call the Unity Awake() and Start() functions if you override them in your class.
///
/// The following example Awakes and Starts an Ak Component when it triggers. Note that you need to pass the AkTrigger gameObject on \endakwarning
/// \code
/// public class Example : AkTriggerBase
/// {
///		void Awake()
///		{
///			base.Awake();
///			triggerDelegate = DoAwake;
///		}
///
///		void Start()
///		{
///			base.Start();
///			triggerDelegate = DoStart;
///		}
///
///		void DoAwake(GameObject in_gameObject)
///		{
///			OtherComponent c = in_gameObject.GetComponent<OtherComponent>();
///			if (c != null)
///			{
///				c.Awake_Ext();
///			}
///		}
///
///		void DoStart(GameObject in_gameObject)
///		{
///			OtherComponent c = in_gameObject.GetComponent<OtherComponent>();
///			if (c != null)
///			{
///				c.Start_Ext();
///			}
///		}
/// } \endcode	
/// \sa
/// - \ref workingwithsounds
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
/// \endcode
public abstract class AkTriggerBase : MonoBehaviour
{
    /// <summary>
    /// Trigger delegate passed by this instance of AkTriggerBase
    /// </summary>
	public Trigger triggerDelegate;
    /// <summary>
    /// Receives the other game object for contact triggers; subclasses without one (enable,
    /// disable, mouse) pass null.
    /// </summary>
    public delegate void Trigger(GameObject in_gameObject);

    /// @brief Search script assemblies for all AkTriggerBase derived class types.
    /// Each class type is associated to its short ID hash, and returned as part of the Dictionary.
    public static System.Collections.Generic.Dictionary<uint, string> GetAllDerivedTypes()
    {
        // Keys are short ID hashes of the class names, and values are the class names themselves.
        System.Collections.Generic.Dictionary<uint, string> derivedTypes = new System.Collections.Generic.Dictionary<uint, string>();

        System.Type type = typeof(AkTriggerBase);
        // Only the assembly that declares AkTriggerBase is searched, so derived classes in other
        // assemblies are not listed.
        System.Type[] types = type.Assembly.GetTypes();

        for(int i = 0; i < types.Length; i++)
        {
            // The second test also admits assignable types, while the base type itself is still
            // excluded.
            if (types[i].IsClass && (types[i].IsSubclassOf(type) || (type.IsAssignableFrom(types[i]) && type != types[i])))
            {/* Filter on the AkTriggerBase derived classes here */
                string className = types[i].Name;
                // Dictionary.Add throws on a duplicate key, so two derived classes with the same
                // short name fail here. So does a class named Awake, Start or Destroy when its
                // built-in choice is added below.
                derivedTypes.Add(AkUtilities.ShortIDGenerator.Compute(className), className);
            }
        }
        // Add default choice
        derivedTypes.Add(AkUtilities.ShortIDGenerator.Compute("Awake"), "Awake");
        derivedTypes.Add(AkUtilities.ShortIDGenerator.Compute("Start"), "Start");
        derivedTypes.Add(AkUtilities.ShortIDGenerator.Compute("Destroy"), "Destroy");
        
        return derivedTypes;
    }
}
