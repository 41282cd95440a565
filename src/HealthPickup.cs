/*
 * A grid object offering a number of health resources, shown as a floating action button above its
 * hex. It registers with the level handler on start and builds its button when given a count. The
 * button is hidden once the pickup is used or while its hex isn't visible to the player. Its
 * count, used flag and location are copied into and out of a save record.
 */
using UnityEngine;

public class HealthPickup : GridObject
{
    // Exposed Variables
    [SerializeField]
    private Sprite m_HealthPickupIcon = null;
    public int m_OverridePickup = 0;

    // Local Variables
    private GameObject m_LineObject = null;
    private bool m_HasBeenUsed = false;
    private int m_NumHealthResource = 0;
    private FloatingActionButton m_Button = null;

    // -------------------------------------------------


    public override void Start()
    {
        base.Start();
        LevelHandler.Instance.RegisterHealthPickup(this);

        // A positive inspector override builds the button at once; otherwise Initialize must be
        // called separately before any button exists.
        if(m_OverridePickup > 0)
            Initialize(m_OverridePickup);
    }

    public void Initialize(int num_health)
    {
        m_NumHealthResource = num_health;
        ActionDefinition action = ActionDefinition.GetHealthPickupAction(1.2f, GetNumResources());

        // The label is built from the count, so 3 gives "3 Bandages"; the button is parented to
        // this location's hex object and is given the player camera and the level's target
        // container.
        m_Button = FloatingActionButton.NewFloatingActionButton(action, m_HealthPickupIcon, ""+m_NumHealthResource+" Bandages", GridRenderer.Instance.GetHexGrid().GetHexObject(GetLocation()).transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer());

        
    }

    public void UpdateIconVisibility()
    {
        if (!m_Button) return;

        if(HasBeenUsed()) {
            m_Button.SetOverallVisibility(false);
            return;
        }

        bool player = GridRenderer.Instance.GetHexGrid().GetHex(GetLocation()).GetPlayerVisible();
        
        m_Button.SetOverallVisibility(player);
    }

    public void SetButtonVisibility(bool value)
    {
        if (m_Button)
            m_Button.SetButtonVisibility(value);
    }

    public int GetNumResources()
    {
        return m_NumHealthResource;
    }

    public void UsePickup()
    {
        // Disables both this object and its button, so it needs the button that Initialize
        // creates.
        m_HasBeenUsed = true;
        gameObject.SetActive(false);
        m_Button.gameObject.SetActive(false);
    }

    public bool HasBeenUsed()
    {
        return m_HasBeenUsed;
    }

    //  Save - Load


    public SaveHealthPickup GetSaveHealthPickup() {
        SaveHealthPickup shp = new SaveHealthPickup();
        shp.m_NumPickup = m_NumHealthResource;
        shp.m_HasBeenPickedUp = m_HasBeenUsed;
        shp.m_Location = GetLocation();

        return shp;
    }

    public void LoadFromSave(SaveHealthPickup shp) {
        m_HasBeenUsed = shp.m_HasBeenPickedUp;
        m_NumHealthResource = shp.m_NumPickup;
    }

    
    
}
