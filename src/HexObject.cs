/*
 * Wraps one Hex in a scene object and drives how it looks and how its doors move. Start gives door
 * hexes a floating action button, and callers then toggle visibility, move-selection tint, color
 * and vertical shader offset through the renderer's material. Door props are moved by each prop's
 * own translation and Y-rotation offsets. They can animate there over time with the global curves
 * and duration from DataLoader, or snap there at once, and opening posts a sound event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HexObject : MonoBehaviour
{
    [SerializeField]
    private Hex m_Hex;

    private bool m_SelectableForMove;
    private Material m_Material;

    private Renderer m_Renderer;

    /// <summary>
    /// Set in Start to a random value between 0 and 1.
    /// </summary>
    private float m_NoiseT;

    const float m_NoiseSpeedFast = 3.0f;
    const float m_NoiseSpeedSlow = 1.2f;

    private TimelineHandler timeline_handler;

    private FloatingActionButton m_Button;

    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        timeline_handler = TimelineHandler.Instance;

        m_NoiseT = Random.Range(0.0f, 1.0f);

        StartCoroutine(DelayStart());

        // Only door hexes get a button; on other hexes m_Button stays null, so the button methods
        // below are only meant for door hexes.
        if (UtilN.HasAnyFlag((int)m_Hex.GetEnvironmentType(), (int)Hex.EnvironmentType.Door))
        {
            ActionDefinition action = ActionDefinition.GetOpenDoorAction(m_Hex.GetSwitchDuration(), m_Hex.GetElevatorStyle());
            // Picks the elevator or door icon by the hex's elevator style.
            Sprite converter_sprite = m_Hex.GetElevatorStyle() ? DataLoader.m_GlobalData.m_ElevatorSprite : DataLoader.m_GlobalData.m_DoorSprite;

            // The button follows this transform, projected through the player's camera into the
            // level's target container.
            m_Button = FloatingActionButton.NewFloatingActionButton(action, converter_sprite, null, transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer());
        }
    }


    IEnumerator DelayStart()
    {
        yield return null;

    }

    public void SetButtonVisibility(bool value)
    {
        m_Button.SetButtonVisibility(value);
    }

    /// <summary>
    /// Looks only at the first door in the hex's door list. If that door's hex is walkable, the
    /// button is hidden whatever the visibility. Otherwise it follows whether the player can see
    /// this hex.
    /// </summary>
    public void UpdateIconVisibility()
    {
        if (m_Hex.GetDoorList().Count == 0 || m_Hex.GetDoorList()[0] == null)
        {
            Debug.LogError("Door switch 'door list' for " + m_Hex.GetCoords() + " is empty or invalid.");
        }

        // Hide action button if door is blocked.
        if (m_Hex.GetDoorList()[0].GetHex().GetWalkable() == true)
        {
            m_Button.SetOverallVisibility(false);
            return;
        }


        bool ambient = m_Hex.GetPlayerVisible();
        m_Button.SetOverallVisibility(ambient);
    }


    public void InitializeHex(HexCoordinates coords)
    {
        m_Hex = new Hex(coords);
    }

    public void SetHex(Hex _value)
    {
        m_Hex = _value;
    }

    public Hex GetHex()
    {
        return m_Hex;
    }

    public void SetInvisible()
    {
        if (m_Renderer == null)
        {
            Debug.LogError("This hex object doesn't have a renderer? " + m_Hex.GetCoords(), gameObject);
        }

        // Only the renderer is turned off; the hex's own player-visibility flag is left as it was.
        m_Renderer.enabled = false;
    }

    public bool GetSelectableForMove()
    {
        return m_SelectableForMove;
    }

    public void SetSelectableForMove(bool value)
    {
        m_SelectableForMove = value;
        SetVisualMoveSelection(value);
    }

    public void SetVisualMoveSelection(bool value)
    {
        // Reading Renderer.material gives this renderer its own material instance, so the white or
        // black tint affects only this hex.
        m_Renderer.material.color = value ? Color.white : Color.black;
    }

    /// <summary>
    /// The visibility flag is stored on the Hex even when Water or SpecialNoShow hexes keep their
    /// renderer off, so GetAmbientVisible can report true for a hex that is not drawn.
    /// </summary>
    public void SetAmbientVisible(bool value)
    {
        m_Renderer.enabled = value;

        m_Hex.SetPlayerVisibility(value);

        // Environment types are tested as bit flags, so a hex with several types is hidden if any
        // of them is Water or SpecialNoShow.
        if(UtilN.HasAnyFlag((int)m_Hex.GetEnvironmentType(), (int)Hex.EnvironmentType.Water)  
            || UtilN.HasAnyFlag((int)m_Hex.GetEnvironmentType(), (int)Hex.EnvironmentType.SpecialNoShow))
        {
            m_Renderer.enabled = false;
        }


    }

    public bool GetAmbientVisible()
    {
        return m_Hex.GetPlayerVisible();
    }

    public void SetVerticalAdjust(float value)
    {
        if(m_Material == null)
        {
            m_Material = m_Renderer.material;
        }

        // Drives the shader's vertex displacement property on the cached per-renderer material.
        m_Material.SetFloat("_VertexMoveDist", value);
    }

    public void SetColor(Color color)
    {
        if(m_Material == null)
        {
            m_Material = m_Renderer.material;
        }

        m_Renderer.material.color = color;
    }

    /// <summary>
    /// Starts one open animation per door prop, all running in parallel. It posts the hex's own
    /// open sound when one is set with a nonzero Id, and the global fallback sound otherwise.
    /// </summary>
    public void OpenDoors()
    {
        foreach (var door_prop in m_Hex.GetDoorProps())
        {
            StartCoroutine(OpenDoorCoroutine(door_prop, true));
        }

        if(m_Hex.m_OpenSoundEvent != null && m_Hex.m_OpenSoundEvent.Id != 0)
        {
            m_Hex.m_OpenSoundEvent.Post(gameObject);

        }
        else
        {
            DataLoader.m_GlobalData.m_FallbackDoorOpenEvent.Post(gameObject);
        }
    }

    public void OpenCloseDoors()
    {
        foreach (var door_prop in m_Hex.GetDoorProps())
        {
            StartCoroutine(OpenCloseDoorCoroutine(door_prop));
        }

        if (m_Hex.m_OpenSoundEvent != null && m_Hex.m_OpenSoundEvent.Id != 0)
        {
            Debug.Log(m_Hex.m_OpenSoundEvent.Id);
            m_Hex.m_OpenSoundEvent.Post(gameObject);

        }
        else
        {
            DataLoader.m_GlobalData.m_FallbackDoorOpenEvent.Post(gameObject);
        }
    }

    /// <summary>
    /// Plays the open animation in reverse from each prop's current pose, without a sound.
    /// </summary>
    public void CloseDoors()
    {
        foreach (var door_prop in m_Hex.GetDoorProps())
        {
            StartCoroutine(OpenDoorCoroutine(door_prop, false));
        }
    }

    /// <summary>
    /// Snaps each prop back by its offsets at once, starting from its current pose. It does not
    /// check whether the door is open, so calling it twice moves the prop twice.
    /// </summary>
    public void SetDoorsClosed()
    {
        foreach (var door_prop in m_Hex.GetDoorProps())
        {
            float x_trans = door_prop.m_XTranslation * -1.0f;
            float y_trans = door_prop.m_YTranslation * -1.0f;
            float z_trans = door_prop.m_ZTranslation * -1.0f;
            float y_rot = door_prop.m_YRotation * -1.0f;

            // Position
            // PositionEnd = PositionStart + XTranslation;
            Vector3 start_pos = door_prop.transform.position;
            Vector3 end_pos = new Vector3(start_pos.x + x_trans, start_pos.y + y_trans, start_pos.z + z_trans);

            // Rotation
            // RotationEnd = RotationStart + YRotation;
            Quaternion start_rot = door_prop.transform.rotation;
            Quaternion end_rot = Quaternion.Euler(start_rot.eulerAngles.x, start_rot.eulerAngles.y + y_rot, start_rot.eulerAngles.z);

            door_prop.transform.rotation = end_rot;
            door_prop.transform.position = end_pos;
        }
    }

    /// <summary>
    /// Animates one prop from its current pose to the pose shifted by its offsets, negated when
    /// forwards is false. For example, m_YRotation 90 with a starting yaw of 90 ends at yaw 180
    /// when opening, or at 0 when closing.
    /// </summary>
    private IEnumerator OpenDoorCoroutine(DoorProp door_prop, bool forwards = true)
    {

        float duration = DataLoader.m_GlobalData.m_DoorOpenDuration;
        AnimationCurve rot_curve = DataLoader.m_GlobalData.m_DoorRotateCurve;
        AnimationCurve pos_curve = DataLoader.m_GlobalData.m_DoorTranslateCurve;

        float x_trans = door_prop.m_XTranslation * (forwards ? 1 : -1);
        float y_trans = door_prop.m_YTranslation * (forwards ? 1 : -1);
        float z_trans = door_prop.m_ZTranslation * (forwards ? 1 : -1);
        float y_rot = door_prop.m_YRotation * (forwards ? 1 : -1);

        float timer = 0.0f;

        // Position
        // PositionEnd = PositionStart + XTranslation;
        Vector3 start_pos = door_prop.transform.position;
        Vector3 end_pos = new Vector3(start_pos.x + x_trans, start_pos.y + y_trans, start_pos.z + z_trans);

        // Rotation
        // RotationEnd = RotationStart + YRotation;
        Quaternion start_rot = door_prop.transform.rotation;
        Quaternion end_rot = Quaternion.Euler(start_rot.eulerAngles.x, start_rot.eulerAngles.y + y_rot, start_rot.eulerAngles.z);




        // With a duration of zero or less the loop is skipped, and the prop jumps straight to the
        // end pose below.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            // The last frame can push t past 1, so the pose is snapped to the exact end values
            // after the loop.
            float t = timer / duration;

            float rot_t = rot_curve.Evaluate(t);
            float pos_t = pos_curve.Evaluate(t);

            // Rotation and position use separate global curves, so a door can swing and slide at
            // different rates.
            door_prop.transform.rotation = Quaternion.Lerp(start_rot, end_rot, rot_t);
            door_prop.transform.position = Vector3.Lerp(start_pos, end_pos, pos_t);

            yield return null;
        }

        door_prop.transform.rotation = end_rot;
        door_prop.transform.position = end_pos;
    }

    private IEnumerator OpenCloseDoorCoroutine(DoorProp door_prop)
    {
        var global_data = DataLoader.m_GlobalData;


        // Waits for the whole open animation on this prop to finish before this coroutine ends.
        yield return StartCoroutine(OpenDoorCoroutine(door_prop));
    }


    public FloatingActionButton GetActionButton()
    {
        return m_Button;
    }


    /// <summary>
    /// Instant counterpart of the open animation: each prop is shifted by its offsets at once, with
    /// no sound.
    /// </summary>
    public void SetDoorsOpen()
    {
        foreach (var door_prop in m_Hex.GetDoorProps())
        {
            // Position
            // PositionEnd = PositionStart + XTranslation;
            Vector3 end_pos = door_prop.transform.position;

            // Rotation
            // RotationEnd = RotationStart + YRotation;
            Quaternion end_rot = door_prop.transform.rotation;

            door_prop.transform.rotation = Quaternion.Euler(end_rot.eulerAngles.x, end_rot.eulerAngles.y + door_prop.m_YRotation, end_rot.eulerAngles.z);
            door_prop.transform.position = new Vector3(end_pos.x + door_prop.m_XTranslation, end_pos.y + door_prop.m_YTranslation, end_pos.z + door_prop.m_ZTranslation);
        }
    }

}
