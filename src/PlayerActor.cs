/*
 * Drives the player-controlled actor in a turn-based hex grid, where the shared timeline pauses
 * while the player plans and plays once an action is confirmed. Each frame, Update reads the input
 * device, raycasts for actors and hexes, and turns hovers and clicks into previews: a move path,
 * an attack with its floating buttons, or a push or rotation target hex. PrepAction, PrepMove and
 * PrepAttack build a pending action, ConfirmAction commits it and plays the timeline, and
 * CancelAction or ClearMoveAction removes it. CompleteAction and ExecuteInterrupt hand control
 * back by pausing the timeline and rebuilding move selection, buttons and target lists. Suit
 * powers from the loadout change caps, costs and ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using Rewired;
using System.Linq;
using I2.Loc;
using UnityEngine.UI;

public class PlayerActor : Actor
{
	private class RelativePathNode
	{
		public HexCoordinates m_ThisPoint;
		public HexCoordinates m_CameFrom;
	}

	/// <summary>
	/// Set in Awake; the Instance getter falls back to a scene search when it is still null.
	/// </summary>
	private static PlayerActor instance = null;
	private bool m_FirstValidHex = true;

	[Header("Player Variables")]
	[SerializeField]
	private Camera m_MainCam;
	[SerializeField]
	private LayerMask m_ActorLayerMask;
	[SerializeField]
	private AK.Wwise.Event m_PlayerDeathEvent;

	//player state variables
	private bool m_Paused = false;
	/// <summary>
	/// Hex under the ray this frame; m_PrevHexHovering holds last frame's value so new-hex work
	/// runs once per change.
	/// </summary>
	private Hex m_HexHovering = null;
	private Hex m_PrevHexHovering = null;
	/// <summary>
	/// Last hovered hex that passed CanSelectForMove and is not the player's own hex; the tooltip
	/// follows its world position.
	/// </summary>
	private Hex m_ValidHexHovering = null;
	private MoveCursorTooltip m_MoveCursorTooltip;
    private Vector3 m_HoverPosition;
    private bool m_SelectingHex = false;
    private bool m_SelectingActor = false;
    /// <summary>
    /// True between PrepMove and a confirm or cancel; HexClick only confirms a move while it is
    /// set.
    /// </summary>
    private bool m_SelectingHexMove = false;
    /// <summary>
    /// True while the player must pick a hex for a push or self-rotation attack; blocks actor
    /// raycasts and clicks meanwhile.
    /// </summary>
    private bool m_SelectingHexTargetPush = false;
    private bool m_HoveringActor = false;
    private bool m_PrevHoveringActor = false;
    /// <summary>
    /// Actors registered as shooting at the player, kept index-aligned with
    /// m_ShootingActorIndicators.
    /// </summary>
    List<Actor> m_ShootingActors = new List<Actor>();
    List<GameObject> m_ShootingActorIndicators = new List<GameObject>();
    /// <summary>
    /// Inactive indicator objects for reuse; RegisterShootingActor takes from the front and
    /// DeRegisterShootingActor returns to the end.
    /// </summary>
    List<GameObject> m_ShootingActorIndicatorPool = new List<GameObject>();
    private bool m_ShowingActionButtons = false;
    /// <summary>
    /// Copy of m_ShowingActionButtons from the previous frame, so the grid raycast also stays off
    /// for the frame after the buttons close.
    /// </summary>
    private bool m_PrevShowingActionButtons = false;
    private string m_TargetingActorName = null;
    private string m_HoveringActorName = null;
    /// <summary>
    /// Cleared in LateUpdate, so a true value only blocks hex hover and clicks for the rest of the
    /// current frame.
    /// </summary>
    private bool m_BlockMouseInput = false;
    List<GameObject> m_PushRotationObjects;

	//gamepad
	private List<Actor> m_DistanceSortedActorList = new List<Actor>();
	/// <summary>
	/// Index into m_DistanceSortedActorList for gamepad target cycling; -1 means the list must be
	/// rebuilt on the next next/previous press.
	/// </summary>
	private int m_SortedActorIndex = -1;

	//line renderer
	protected List<HexCoordinates> m_PossibleTargetMovePoints;
    private LineRenderer m_ShootAngleLine;
	private EventSystem m_EventCurrent = null;

	//forced action cued - hitstun - or patrol action
	private ActionDefinition m_NextForcedActionDef;
	/// <summary>
	/// Stun action queued by ReceiveStun and run by ExecuteInterrupt instead of returning control
	/// to the player.
	/// </summary>
	private Action m_NextForcedAction;
	
	/// <summary>
	/// Actions shown as fixed player buttons; UpdatePlayerStaticActionButtons skips any whose
	/// definition has an empty name.
	/// </summary>
	private string[] m_PlayerActionButtonNames = new string[] { "reload", "bandage", "refocus", "crouch", "stand", "wait" };
	
	//caching
	private Dictionary<HexCoordinates, HexCoordinates> m_GridPathMap;
	private Dictionary<HexCoordinates, int> m_HexMovableWeightMap;
	private Dictionary<HexCoordinates, int> m_HexVisibleWeightMap;
	private List<HexCoordinates> m_SortedMovableWeights;
	private List<HexCoordinates> m_SortedVisibleWeights;
	private List<int> m_VisibleRooms;
	private ActionDefinition m_CurrentMoveDefinition;

	//references
	private TimelineHandler timeline_handler;

	//gamepad
	public enum InputMode
	{
		Mouse,
		Gamepad,
		Touch,
		None
	}
	//Not the state machine mode, rather the arbitrary mode for how the input dictates the display of the gamepad interface
	private InputMode m_InputMode = InputMode.Mouse;
	/// <summary>
	/// Chooses which Rewired map set is enabled; changed only through SetGamepadMode, which skips
	/// work when the mode is unchanged.
	/// </summary>
	private GamepadMode m_GamepadMode = GamepadMode.Default;
	/// <summary>
	/// Rewired player 0, looked up on every access.
	/// </summary>
	private Rewired.Player PlayerInput
	{
		get
		{
			return ReInput.players.GetPlayer(0);
		}
	}
	private enum GamepadMode
	{
		Default,
		PlayerButtons,
		AttackButtons
	}

	//pointer states
	private bool m_PointerOverFloatingButton = false;

	//targeting mode vars
	private bool m_PointerOverInterface = false;
	/// <summary>
	/// Whether a move definition was found for the current state; GetMoveRange returns 0 while
	/// false.
	/// </summary>
	private bool m_CanMove = false;

	//floating action button vars
	List<FloatingActionButton> m_FloatingActionButtons;
	

	//cancel button
	private PlayerButton m_CancelButton;

	//star lines
	private List<LineRenderer> m_StarLines;
    private InterruptPointer m_InterruptPointer;
	[SerializeField]
	private List<SuitPower> m_SuitPowers;

	//callback variables
	public delegate void LocationChangedEvent();
    /// <summary>
    /// Invoked whenever the player's location changes or an interrupt resolves; ExecuteInterrupt
    /// and LocationChanged call Invoke without a null check.
    /// </summary>
    public LocationChangedEvent locationChangedEvent;

	//replay variables
	[AnimationCache]
	public string test_override;
	private HexCoordinates m_ReplayCoords;

    /// <summary>
    /// Lazily falls back to FindObjectOfType when accessed before Awake has stored the instance.
    /// </summary>
    public static PlayerActor Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType<PlayerActor>();
			}

			return instance;
		}
	}

	private void Awake()
	{
		instance = this;

		//base
		m_ActorDefinitionName = "player";
	}
	/// <summary>
	/// Caches the event system and timeline; Update calls into timeline_handler every frame, so
	/// this must run before input is handled.
	/// </summary>
	public override void Start()
	{
		m_EventCurrent = EventSystem.current;
		timeline_handler = TimelineHandler.Instance;
	}
	public void InitializeLocation(HexCoordinates location, Quaternion spawn_rot)
	{
		SetLocation(location);
	    transform.rotation = spawn_rot;
	}
	/// <summary>
	/// Builds the player's UI helpers (move tooltip, interrupt pointer, shoot angle line, one
	/// pooled shoot triangle, six star lines) and resets the caches, then refreshes visibility, fog
	/// and rooms from the current location.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		GameObject move_cursor_tooltip = Instantiate(Resources.Load<GameObject>("Actor/Prefabs/MoveCursorTooltip"));
		m_MoveCursorTooltip = move_cursor_tooltip.GetComponent<MoveCursorTooltip>();
		m_MoveCursorTooltip.Initialize(GetCamera(), LevelHandler.Instance.GetTargetContainer());
        GameObject interrupt_pointer_prefab = Instantiate((GameObject)Resources.Load("Actor/Prefabs/InterruptPointer", typeof(GameObject)));
        m_InterruptPointer = interrupt_pointer_prefab.GetComponent<InterruptPointer>();
        m_InterruptPointer.SetTarget(null);
        m_InterruptPointer.Initialize(GetHeadTransform(), GetCamera(), LevelHandler.Instance.GetTargetContainer());
        GameObject shoot_angle_prefab = Instantiate((GameObject)Resources.Load("Actor/Prefabs/ShootAngleLine", typeof(GameObject)));
        m_ShootAngleLine = shoot_angle_prefab.GetComponent<LineRenderer>();
		m_ShootAngleLine.transform.SetParent(transform);
		HideShootAngleLine();
		m_PossibleTargetMovePoints = new List<HexCoordinates>();
		m_GridPathMap = new Dictionary<HexCoordinates, HexCoordinates>();
		m_HexMovableWeightMap = new Dictionary<HexCoordinates, int>();
		m_HexVisibleWeightMap = new Dictionary<HexCoordinates, int>();
		m_FloatingActionButtons = new List<FloatingActionButton>();
		m_SuitPowers = new List<SuitPower>();

		// Floating attack buttons stay hidden until the player clicks an actor.
		ActionButtonDisplay.Instance.SetContainerVisibility(false);
		GridRenderer.Instance.UpdateNearbyVisibleHexes(GetLocation(), false);
		FogOfWar.Instance.Init();
		UpdateVisibleRooms();
		ClearPushRotationObjects();


		/************************ONE TIME SHOOT ANGLE LINE POOL******************/
		GameObject shoot_ang_triangle_prefab = Instantiate(Resources.Load<GameObject>("Actor/Prefabs/ShootTriangle"));
		shoot_ang_triangle_prefab.transform.SetParent(transform);
		shoot_ang_triangle_prefab.SetActive(false);
		m_ShootingActorIndicatorPool.Add(shoot_ang_triangle_prefab);


		// Six star lines are created once; ShowStarLines uses entry i for the i-th start/end pair
		// and hides the rest.
		m_StarLines = new List<LineRenderer>();
		UnityEngine.Object obj = Resources.Load("Actor/Prefabs/StarLine");
		for (int i0 = 0; i0 < 6; i0++)
		{
			GameObject shoot_star_line_prefab = (GameObject)Instantiate(obj);
			shoot_star_line_prefab.transform.SetParent(transform, false);
			shoot_star_line_prefab.SetActive(false);
			m_StarLines.Add(shoot_star_line_prefab.GetComponent<LineRenderer>());
		}

		//turn off player input for now
		PlayerInput.controllers.maps.SetMapsEnabled(false, 4);
	}
	/// <summary>
	/// Runs after Initialize and after the weapon is set: records the starting weapon for replay,
	/// picks the move definition and shows the first move selection.
	/// </summary>
	public void PostInitialize()
	{
		if (m_Weapon != null)
		{
			ReplayWeaponChange.AddReplayWeaponChange(GetName(), 0f, m_Weapon.GetWeaponData().name);
		}

		UpdateMoveActionDefinitionFromState();
		LevelHandler.Instance.UpdatePlayerRoom(GetVisibleRooms());
		ActionButtonDisplay.Instance.Initialize(m_MainCam);
		m_InterfaceTarget.gameObject.SetActive(false);
		LevelHandler.Instance.UpdateWorldButtonVisibility();
		UpdatePlayerStaticActionButtons();
		UpdateHexWeighting();
		// Needs m_CurrentMoveDefinition from UpdateMoveActionDefinitionFromState above.
		GridRenderer.Instance.SetMoveSelection(GetLocation(), GetMoveRange(), m_CurrentMoveDefinition.m_MovePattern, false, false);
	}
	/// <summary>
	/// Applies saved campaign stats, weapon and suit powers; a null loadout skips all of it but
	/// still runs InitializeStats.
	/// </summary>
	public void InitializeLoadout(PlayerLoadoutData loadout)
	{
		if (loadout != null)
		{
			m_Health = loadout.CurrentHealth;
			m_Focus = loadout.CurrentFocus;
			m_HealthResource = loadout.HealthResources;

			if (loadout.Weapon != null && !string.IsNullOrEmpty(loadout.Weapon.WeaponID))
			{
				// Looks the weapon up by ID in the loaded weapon table and restores its ammunition
				// and clip count on a fresh instance.
				Weapon new_weap = DataLoader.m_WeaponDataMap[loadout.Weapon.WeaponID].GetNewWeapon();
				new_weap.m_Ammunition = loadout.Weapon.Ammo;
				new_weap.m_Clips = loadout.Weapon.Clips;;
				HexCoordinates extra;
				// The old weapon is removed before the new one is added; the out location from
				// RemoveWeapon is not used here.
				RemoveWeapon(false, out extra);
				AddWeapon(new_weap);
				UpdateAvailableActionDefinitions();
			}
			else
			{
				HexCoordinates extra;
				RemoveWeapon(false, out extra);
				UpdateAvailableActionDefinitions();
				// With no weapon, the idle pose is rebuilt right away and nudged 0.1 seconds so
				// the unarmed clip shows.
				m_ActorPlayable.UpdateWithSingleClip(GetIdleClip(), 0f, GetLocomotionAdditive(false));
				m_ActorPlayable.UpdateTime(0.1f);
			}

			if (loadout.SuitItems != null)
			{
				m_SuitPowers = new List<SuitPower>();
				m_SuitPowers.AddRange(loadout.SuitItems);
			}

			// At the first campaign node, health and focus start full whatever the loadout saved.
			if (UnityEngine.Object.FindObjectOfType<MetagameManager>().GameData.CurrentNodeIndex == 0)
			{
				m_Health = GetMaxHealth();
				m_Focus = GetMaxFocus();
			}
		}

		InitializeStats();
	}
	/// <summary>
	/// Adds bandages (stashed at the campaign node) to the health resource the loadout gave.
	/// </summary>
	public void AddHealthResource(int count)
	{
		m_HealthResource += count;
		m_StatDisplay.SetHealth(m_Health, GetMaxHealth(), GetHealthResourceValue());
	}
	/// <summary>
	/// Clears targeting visuals so a replay starts without leftover star lines.
	/// </summary>
	public override void InitializeForReplay()
	{
		base.InitializeForReplay();
		ClearPushRotationObjects();
		HideStarLines();
	}
	/// <summary>
	/// Runs the input pipeline in order: device detection, gamepad mode, target cycling, actor
	/// raycast, grid raycast, then hex and actor clicks; the previous-frame flags are saved last so
	/// next frame compares against this frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (!m_Initialized) {
			return;
		}
		if (m_Paused) {
			return;
		}

		UpdateInputMode();
		UpdateGamepadMode();
		SeekNextPreviousActors();
		UpdateActorRaycast();
		UpdateGridRaycast();
		HexClick();
		ActorClick();
		
		// Shooting indicators only need to follow positions while the timeline is moving actors.
		if (timeline_handler.GetIsPlaying())
		{
			UpdateShootingIndicators();
		}


		m_PrevHoveringActor = m_HoveringActor;
		m_PrevHexHovering = m_HexHovering;
		m_PrevShowingActionButtons = m_ShowingActionButtons;
    }
    private void LateUpdate()
	{
		m_BlockMouseInput = false;
	}
	/// <summary>
	/// Mouse-only hover over actors; while the push hex is being chosen or the pointer is over UI
	/// it does nothing.
	/// </summary>
	private void UpdateActorRaycast()
	{
		if (m_InputMode != InputMode.Mouse) {
			return;
		}
		else if (m_SelectingHexTargetPush)
		{
			return;
		}
		else if (m_PointerOverInterface)
		{
			return;
		}

		Ray ray = m_MainCam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		ActionButtonDisplay button_display = ActionButtonDisplay.Instance;
		// Raycasts up to 500 units against the actor layer mask.
		if (Physics.Raycast(ray, out hit, 500f, m_ActorLayerMask.value)) {
			
			if (!button_display.GetMouseHovering() && hit.transform.GetComponent<CompActor>()) {

				CompActor hitActor = hit.transform.GetComponent<CompActor>();
				m_HoveringActor = true;
				// Only reacts when the hovered actor is visible and either hovering just started
				// or the hovered name changed, so the same actor is not re-shown every frame.
				if (hitActor.VisibleToPlayer() && (!m_PrevHoveringActor || m_HoveringActorName != hitActor.GetName()))
				{
					m_HoveringActorName = hitActor.GetName();
					// With no attack buttons open, hovering shows full stats and drops any move
					// preview; with buttons open, only the hover highlight moves.
					if (!m_ShowingActionButtons)
					{
						HideAllActorHoverStats();
						HideHoverObject();
						HideMovePath();

						hitActor.ShowActorHoverStats(true);
						timeline_handler.ShowTimelineLeader(hitActor.GetName());
						if (!timeline_handler.GetIsPlaying() && !string.IsNullOrEmpty(m_HoveringActorName))
						{
							ClearMoveAction();
						}
					}
					else
					{
						HideAllActorHover(false);
						hitActor.ShowActorHovered(true);
					}
				}
			}

		}
		else if (
			(m_InputMode == InputMode.Mouse && Input.GetMouseButtonDown(1)) ||
			(Input.GetMouseButtonDown(0) && !button_display.GetMouseHovering())) {
			
			// Cancels when the floating buttons are open and the pointer is not on one, or when
			// nothing is pending.
			if (((m_ShowingActionButtons && !m_PointerOverFloatingButton) || m_CurrentAction == null))
			{
				CancelAction();
			}
			

			if (!string.IsNullOrEmpty(m_TargetingActorName))
			{
				timeline_handler.SetNeverMinimize(m_TargetingActorName, false);
			}

			m_HoveringActor = false;
			m_TargetingActorName = null;
			m_HoveringActorName = null;
			m_ShowingActionButtons = false;
			button_display.SetContainerVisibility(false);
			HideAllActorHoverStats();
		}
		else
		{
			m_HoveringActor = false;
			m_HoveringActorName = null;
		}

		// Hides stats once hovering ends, unless the attack buttons keep a target shown.
		if (m_PrevHoveringActor && !m_HoveringActor && !m_ShowingActionButtons)
		{
			HideAllActorHoverStats();
		}

	}
	/// <summary>
	/// Hex hover for move and push previews; skipped while the timeline plays, while attack buttons
	/// are open this or last frame, or while the pointer is over a button or UI.
	/// </summary>
	private void UpdateGridRaycast()
	{
		if (
			timeline_handler.GetIsPlaying() ||
			m_ShowingActionButtons ||
			m_PrevShowingActionButtons ||
			m_PointerOverFloatingButton ||
			m_PointerOverInterface		||
			m_BlockMouseInput
			)
		{
			return;
		}

		//mouse
        RaycastHit hit;
		// The mask 2^9 = 512 selects only physics layer 9, up to 200 units; GetInputRay uses the
		// mouse or a fixed screen point for gamepad.
		if (Physics.Raycast(GetInputRay(), out hit, 200f, (int)Mathf.Pow(2,9)))
		{
			Transform hitObject = hit.transform;
			if (hitObject.GetComponent<HexObject>())
			{
				HexObject obj = hitObject.GetComponent<HexObject>();
				m_HexHovering = obj.GetHex();
			}
		}
		else
		{
			HideHoverObject();
			HideMovePath();
			m_HexHovering = null;
		}

		Actor hoveringActor = null;
		// The player's own hex and hexes under a hovered actor are not previewed; either case
		// clears the pending action below.
		if (m_HexHovering != null && m_HexHovering.CanSelectForMove())
		{
			if (!m_HexHovering.GetCoords().Equals(GetLocation()) && !m_HoveringActor)
			{
				hoveringActor = timeline_handler.GetActorAtLocation(m_HexHovering.GetCoords());
				m_ValidHexHovering = m_HexHovering;
				m_HoverPosition = m_ValidHexHovering.GetWorldPosition();
				// The preview is rebuilt only when the hovered hex differs from last frame's.
				if (m_PrevHexHovering == null || !m_HexHovering.GetCoords().Equals(m_PrevHexHovering.GetCoords()))
				{
					DataLoader.m_GlobalData.m_HoverCoordinate.Post(gameObject);

					// In push or rotation selection, the hovered hex previews the attack with the
					// attacker and target hexes it would produce.
					if (m_SelectingHexTargetPush)
					{
						CompActor target = timeline_handler.GetActorByName(m_TargetingActorName) as CompActor;
						HexCoordinates attacker_hex, target_hex;
						GetAttackMoveLocations(m_HexHovering.GetCoords(), out attacker_hex, out target_hex);
						DoAttack(m_CurrentActionDefinition, target, target_hex, attacker_hex, true);
					}
					else if (m_CanMove)
					{
						// With a gamepad, the screen-point ray landing on an actor's hex shows
						// that actor's stats instead of a move path.
						if (m_InputMode == InputMode.Gamepad && hoveringActor != null)
						{
							CompActor comp = hoveringActor as CompActor;
							if (comp.GetName() != m_HoveringActorName)
							{
								HideAllActorHoverStats();
							}

							m_HoveringActorName = comp.GetName();
							m_HoveringActor = true;
							comp.ShowActorHoverStats(true);
							HideMovePath();
							HideHoverObject();
						}
						else
						{
							if (m_ValidHexHovering != null && !m_ValidHexHovering.IsNull())
							{
								m_MoveCursorTooltip.SetPosition(m_HoverPosition);	
							}
						
							m_TargetingActorName = null;
							m_HoveringActorName = null;

							if (m_PrevHoveringActor)
							{
								m_HoveringActor = false;
								HideAllActorHoverStats();
							}

							// Path from the player to the hovered hex; a count of 1 or less means
							// no step to take, so the path is cleared.
							List<Hex> path = GridRenderer.Instance.GetHexGrid().GetPath(GetLocation(), m_HexHovering.GetCoords(), true, true);
							if (path != null && path.Count > 1)
							{
								if (!m_SelectingHexMove)
								{
									PrepMove();
								}

								UpdateMovePath(path);
								UpdateVisualPath();

								// If the first step would trigger an interrupt, the tooltip shows
								// a warning and the method returns before the common tooltip code
								// at its end.
								if (MoveWillInterrupt(m_MovePath[1].GetCoords()))
								{
									I2.Loc.LocalizedString str = "Game/HUD_label_9";
									m_MoveCursorTooltip.UpdateInfo(str, 0, true);
									return;
								}
								else
								{
									m_MoveCursorTooltip.UpdateInfo(m_CurrentMoveDefinition.m_NameTerm, GetMoveDefFocusAdjust());
									// Registers the move as a preview on the timeline and shows
									// the focus and health the player would end with.
									DoMove(m_CurrentActionDefinition, m_HexHovering.GetCoords(), true);
									PreviewDamage(GetHealthSelfAdjust(), GetFocusSelfAdjust());
								}
							
							}
							else
							{
								m_MovePath.Clear();
							}
						}
					}
				}
			}
			else
			{
				HideHoverObject();
				HideMovePath();
				m_ValidHexHovering = null;
				timeline_handler.RemoveAction(GetName());
				ResetDamagePreview();
			}
		}
		else
		{
			HideHoverObject();
			HideMovePath();
			m_ValidHexHovering = null;
			timeline_handler.RemoveAction(GetName());
			ResetDamagePreview();
		}

		//common mouse update code on any raycast to valid hex
		if (m_ValidHexHovering != null && !m_ValidHexHovering.IsNull())
		{
			m_MoveCursorTooltip.SetPosition(m_HoverPosition);
			if (hoveringActor != null && !m_SelectingHexTargetPush)
			{
				HideMovePath();
				m_MoveCursorTooltip.SetPosition(new Vector3(10000, 1000, 1000));
			}
		}
		else
		{
			HideHoverObject();
			HideMovePath();
			m_HexHovering = null;
			m_ValidHexHovering = null;
		}
	}
	/// <summary>
	/// Turns a confirm on the hovered hex into a committed move or push choice; no click is handled
	/// while an actor is hovered or mouse input is blocked.
	/// </summary>
	private void HexClick()
	{
		if (m_HoveringActor || m_BlockMouseInput)
		{
			return;
		}

		if (m_HexHovering != null && m_EventCurrent.currentSelectedGameObject == null && m_SelectingHex)
		{
			// Moves confirm on the right button or GameConfirm; the path must have at least one
			// step past the start.
			if (PlayerInput.GetButtonDown("GameConfirm") || Input.GetMouseButtonDown(1))
			{
				if (m_SelectingHexMove)
				{
					if (m_HexHovering.CanSelectForMove() && m_MovePath.Count > 1)
					{
						DataLoader.m_GlobalData.m_SelectCoordinate.Post(gameObject);
						// A step that would be interrupted is not confirmed; selection stays
						// active.
						if (MoveWillInterrupt(m_MovePath[1].GetCoords()))
						{
							return;
						}
						else
						{
							m_SelectingHex = false;
							m_SelectingHexMove = false;
							HideHoverObject();
							
							ConfirmAction();
							return;
						}
					}
				}
			}

			// Push and rotation picks accept either mouse button or GameConfirm, but only for a
			// hex in m_PossibleTargetMovePoints.
			if (PlayerInput.GetButtonDown("GameConfirm") || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				if (m_SelectingHexTargetPush)
				{
					if (m_PossibleTargetMovePoints.Contains(m_HexHovering.GetCoords()))
					{
						DataLoader.m_GlobalData.m_SelectCoordinate.Post(gameObject);
						m_SelectingHex = false;
						m_SelectingHexTargetPush = false;
						AttackAction action = (AttackAction)m_CurrentAction;
						// For a push, the chosen hex is where the attacker moves and the target's
						// destination is derived from it; for rotation only the attacker moves.
						if (m_CurrentActionDefinition.m_TargetPush > 0)
						{
							action.m_AttackerMoveLocation = m_HexHovering.GetCoords();
							action.m_TargetMoveLocation = GetTargetDestinationOnPush(m_HexHovering.GetCoords(), m_PossibleTargetMovePoints);
						}

						if (m_CurrentActionDefinition.m_RotateSelfAroundTarget)
						{
							action.m_AttackerMoveLocation = m_HexHovering.GetCoords();
						}

						ClearPushRotationObjects();
						ConfirmAction();
					}
				}
			}
		}
	}
	/// <summary>
	/// Opens the attack buttons for the hovered actor on click; skipped while the timeline plays,
	/// with no hovered name, when over the button display or during push selection.
	/// </summary>
	private void ActorClick()
	{
		if (timeline_handler.GetIsPlaying())
		{
			return;
		}

		if (string.IsNullOrEmpty(m_HoveringActorName))
		{
			return;
		}

		ActionButtonDisplay button_display = ActionButtonDisplay.Instance;
		if (button_display.GetMouseHovering())
		{
			return;
		}

		if (m_SelectingHexTargetPush)
		{
			return;
		}

		if (PlayerInput.GetButtonDown("GameConfirm") || Input.GetMouseButtonDown(0))
		{
			if (!string.IsNullOrEmpty(m_TargetingActorName))
			{
				timeline_handler.SetNeverMinimize(m_TargetingActorName, false);
			}

			CompActor target_actor = timeline_handler.GetActorByName(m_HoveringActorName) as CompActor;

			// A dead target opens no buttons.
			if(target_actor.IsDead()) {
				return;
			}

			m_ShowingActionButtons = true;
			m_TargetingActorName = m_HoveringActorName;
			ClearMoveAction();
			UpdatePlayerAttackActionButtons(target_actor);
			button_display.SetContainerVisibility(true);
			// Keeps the target's timeline block expanded while it is targeted; reset by
			// ConfirmAction, cancel clicks and ActorOffScreen.
			timeline_handler.SetNeverMinimize(m_TargetingActorName, true);
			HideAllActorHoverStats();
			target_actor.ShowActorHoverStats(true);
			timeline_handler.ShowTimelineLeader(target_actor.GetName());

			if (m_InputMode == InputMode.Gamepad)
			{
				SetGamepadMode(GamepadMode.AttackButtons);
			}
		}
		
	}

	/// <summary>
	/// Hover from outside the world view, by actor name; mirrors the actor raycast branch without
	/// the visibility or repeat checks.
	/// </summary>
	public void ExternalActorHover(string name)
	{
		m_HoveringActorName = name;
		CompActor target_actor = timeline_handler.GetActorByName(m_HoveringActorName) as CompActor;

		if (!m_ShowingActionButtons)
		{
			HideAllActorHoverStats();
			HideHoverObject();
			HideMovePath();

			target_actor.ShowActorHoverStats(true);
			timeline_handler.ShowTimelineLeader(target_actor.GetName());
			if (!timeline_handler.GetIsPlaying() && !string.IsNullOrEmpty(m_HoveringActorName))
			{
				ClearMoveAction();
			}
		}
		else
		{
			HideAllActorHover(false);
			target_actor.ShowActorHovered(true);
		}
	}

	/// <summary>
	/// Uses the name stored by the last hover; the argument is not read, and ActorClick still
	/// checks input this frame.
	/// </summary>
	public void ExternalActorClick(string name)
	{
		ActorClick();
	}

	/// <summary>
	/// Hides hover stats on every computer actor, collapses timeline blocks and hides the timeline
	/// leader.
	/// </summary>
	private void HideAllActorHoverStats()
	{
		timeline_handler.SetBlocksMaximixed(false);
		foreach(Actor act in timeline_handler.GetActorList(true))
		{
			if (act.IsComp())
			{
				(act as CompActor).ShowActorHoverStats(false);
			}
		}
		timeline_handler.HideTimelineLeader();
	}

	private void HideAllActorHover(bool minimize_timeline)
	{
		if(minimize_timeline)
		{
			timeline_handler.SetBlocksMaximixed(false);
		}
		foreach(Actor act in timeline_handler.GetActorList(true))
		{
			if (act.IsComp())
			{
				(act as CompActor).ShowActorHovered(false);
			}
		}
	}

	/// <summary>
	/// Drops targeting when the targeted actor leaves the screen, unless a push hex is being chosen
	/// for it.
	/// </summary>
	public void ActorOffScreen(string name)
	{
		if (name == m_TargetingActorName && !m_SelectingHexTargetPush)
		{
			timeline_handler.SetNeverMinimize(m_TargetingActorName, false);
			m_HoveringActor = false;
			m_TargetingActorName = null;
			m_HoveringActorName = null;
			m_ShowingActionButtons = false;
			ActionButtonDisplay.Instance.SetContainerVisibility(false);
			HideAllActorHoverStats();
		}
	}

	/// <summary>
	/// Push and rotation attacks switch to hex selection with a tooltip and a cancel button at the
	/// target; other actions are confirmed at once.
	/// </summary>
	public void OnClickActionButton(bool from_floating)
	{
		m_PointerOverFloatingButton = false;
		if (m_CurrentActionDefinition.m_TargetPush != 0 || m_CurrentActionDefinition.m_RotateSelfAroundTarget)
		{
			m_SelectingHexTargetPush = true;
			m_SelectingHex = true;
			
			HideAllActorHoverStats();
			string string_term = (string)m_CurrentActionDefinition.m_NameTerm;
			// Push takes precedence over rotation when choosing the tooltip text.
			if (m_CurrentActionDefinition.m_TargetPush != 0)
			{
				string_term = (I2.Loc.LocalizedString)"Game/HUD_label_25";
			}
			else if (m_CurrentActionDefinition.m_RotateSelfAroundTarget)
			{
				string_term = (I2.Loc.LocalizedString)"Game/HUD_label_24";
			}
			m_MoveCursorTooltip.UpdateInfo(string_term, 0);
			
		}

		if (m_SelectingHexTargetPush)
		{
			//if the focus button is clicked, don't run any of this
			if (from_floating)
			{
				m_PointerOverFloatingButton = true;
				return;
			}

			ActionButtonDisplay.Instance.SetContainerVisibility(false);
			m_SelectingActor = false;
			m_ShowingActionButtons = false;
			m_HoveringActor = false;
			SetGamepadMode(GamepadMode.Default);
			CompActor target = timeline_handler.GetActorByName(m_TargetingActorName) as CompActor;
			
			DisplayCancelButton(target);
			(m_StatDisplay as PlayerStatDisplay).SetAllActionButtonsInteractible(false, ActionButton.s_WaitingTargetMoveConfirm);
		}
		else
		{
			ConfirmAction();
			SetGamepadMode(GamepadMode.Default);
		}
	}
	public void OnPointerEnterActionButton(string name)
	{
		if (!m_SelectingHexTargetPush)
		{
			PrepAction(name);
		}
	}
	public void OnPointerLeaveActionButton()
	{
		if (!m_SelectingHexTargetPush)
		{
			CancelAction();
		}
	}
	/// <summary>
	/// Commits the pending action: clears every selection flag and target visual, plays the
	/// timeline and marks action buttons as in progress; does nothing while no action is pending.
	/// </summary>
	public void ConfirmAction()
	{
		if (m_CurrentAction == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(m_TargetingActorName))
		{
			timeline_handler.GetActorByName(m_TargetingActorName).ResetDamagePreview();
			timeline_handler.SetNeverMinimize(m_TargetingActorName, false);
		}
		
		HideAllActorTargetInterfaces();

		// Attacks keep the target's hover stats and only hide its extended stats; this branch
		// expects m_TargetingActorName to name an actor.
		if (m_CurrentActionDefinition.m_ActionType != ActionType.Attack)
		{
			HideAllActorHoverStats();
		}
		else
		{
			(timeline_handler.GetActorByName(m_TargetingActorName) as CompActor).SetExtendedStatVisibility(false);
		}
		
		ResetDamagePreview();
		m_SelectingHex = false;
		m_SelectingHexMove = false;
		m_SelectingHexTargetPush = false;
		m_HexHovering = null;
		m_ShowingActionButtons = false;
		m_HoveringActor = false;
        m_TargetingActorName = null;
        m_HoveringActorName = null;
		HideHoverObject();
		m_SelectingActor = false;
		HideShootAngleLine();
		ClearPushRotationObjects();
		DestroyCancelButton();
		HideStarLines();
		m_InterruptPointer.SetTarget(null);
		timeline_handler.PlayTimeline();
		ActionButtonDisplay.Instance.SetContainerVisibility(false);
		timeline_handler.GetTimelineDisplay().SetInterrupt(false, null, null);
		GridRenderer.Instance.ResetMoveSelection();
		LevelHandler.Instance.HideAllPickupButtons();
		(m_StatDisplay as PlayerStatDisplay).SetAllActionButtonsInteractible(false, ActionButton.s_ActionInProgress);
		(m_StatDisplay as PlayerStatDisplay).SetAllActionButtonsInteractible(true, ActionButton.s_WaitingTargetMoveConfirm);
		// The chess clock restarts for the next planning phase.
		CanvasRoot.Instance.ChessClock.ResetTimer();
        m_PointerOverFloatingButton = false;
	}
	/// <summary>
	/// Drops the pending action and its previews and restores the move selection; target hover is
	/// only cleared when attack buttons are not open.
	/// </summary>
	public void CancelAction()
	{
		if (!m_ShowingActionButtons)
		{

			HideAllActorTargetInterfaces();
			HideAllActorHoverStats();
			m_SelectingActor = false;
		}

		if(!string.IsNullOrEmpty(m_TargetingActorName))
		{
			timeline_handler.GetActorByName(m_TargetingActorName).ResetDamagePreview();
		}
		
		ResetDamagePreview();
		DestroyCancelButton();
		// A null target leaves only the move-based star lines, or hides them for blocking-stun
		// actions.
		UpdateStarLines(null);
		
		HideMovePath();
		m_MovePath = new List<Hex>();
		m_MoveSteps = 0;
		HideHoverObject();
		m_SelectingHex = false;
		m_SelectingHexMove = false;
		m_SelectingHexTargetPush = false;
		ClearPushRotationObjects();
		m_HexHovering = null;	
		HideShootAngleLine();
		timeline_handler.RemoveAction(GetName());
		(m_StatDisplay as PlayerStatDisplay).SetAllActionButtonsInteractible(true, ActionButton.s_WaitingTargetMoveConfirm);
		GridRenderer.Instance.SetMoveSelection(GetLocation(), GetMoveRange(), m_CurrentMoveDefinition.m_MovePattern, false, false);
	}
	/// <summary>
	/// Clears only a pending move, so hovering an actor during an attack preview does not remove
	/// the attack.
	/// </summary>
	private void ClearMoveAction()
	{
		if (m_CurrentActionDefinition.m_ActionType != ActionType.Move)
		{
			return;
		}
		HideMovePath();
		m_MovePath = new List<Hex>();
		m_MoveSteps = 0;
		HideHoverObject();
		m_SelectingHex = false;
		m_SelectingHexMove = false;
		timeline_handler.RemoveAction(GetName());
		ResetDamagePreview();
	}
	
	/// <summary>
	/// Resets target highlights on all other actors, only while actor selection is active.
	/// </summary>
	private void HideAllActorTargetInterfaces()
	{
		if (!m_SelectingActor)
		{
			return;
		}

		List<Actor> actors = timeline_handler.GetActorList(true);
		for(int i0 = 0; i0 < actors.Count; i0++)
		{
			Actor act = actors[i0];
			if (act != this)
			{
				act.SetInterfaceTargetHovered(false);
			}
		}
		
	}
	
	//updates all buttons that can attack
	public void UpdatePlayerAttackActionButtons(CompActor target)
	{
		
		ActionButtonDisplay button_display = ActionButtonDisplay.Instance;
		button_display.ClearActionList();

		List<ActionDefinition> action_list = new List<ActionDefinition>();
		for (int i0 = 0; i0 < m_ActionDefs.Count; i0++)
		{
			if (m_ActionDefs[i0].m_ActionType == ActionType.Attack)
			{
				action_list.Add(m_ActionDefs[i0]);
			}
		}

		// Modifier containers must be built before the per-definition lookups below.
		UpdateActionModContainerList(target, action_list);

		//update all
		for (int i0 = 0; i0 < m_ActionDefs.Count; i0++)
		{
			ActionDefinition def = m_ActionDefs[i0];
			if (def.m_ActionType == ActionType.Attack && !def.m_HiddenFromActor)
			{
				// -1 means no ammo figure; with a weapon, the value is the lower of rounds loaded
				// and rounds used, e.g. 2 loaded and 3 used gives 2.
				int ammoNeeded = -1;
				if (def.m_AmmunitionUsed > 0)
				{
					if (def.m_ExecutionPoints != null && def.m_ExecutionPoints.Length >= 2)
					{
						ammoNeeded = def.m_ExecutionPoints.Length;
					}
					if (m_Weapon != null)
					{
						ammoNeeded = Mathf.Min(m_Weapon.m_Ammunition, def.m_AmmunitionUsed);
					}
				}
				ActionButton button = button_display.AddAction(def);
				ActionModContainer container = GetActionModContainer(def.m_Name);

                // Targets that ignore melee health damage get a 0 multiplier for melee actions, so
                // their damage shows as 0.
                int damage_multiplier = target.GetActorDefinition().m_IgnoreHealthMeleeDamage && Actor.IsActionMelee(def.m_SpecificActionType) ? 0 : 1;
				// Damage is clamped to 0..1000 and focus loss to -1000..0 after modifiers are
				// added, so a modifier cannot flip the sign.
				int damage_with_mod = Mathf.Clamp(def.m_Damage + GetActionModContainerResultInt(def.m_Name, ActionModifier.Result.HealthTargetAdjust), 0, 1000) * damage_multiplier;
				int focus_loss_with_mod = Mathf.Clamp(def.m_FocusTargetAdjust + GetActionModContainerResultInt(def.m_Name, ActionModifier.Result.FocusTargetAdjust), -1000, 0);
				float stun_with_mod = def.m_StunTarget + GetActionModContainerResultFloat(def.m_Name, ActionModifier.Result.StunTargetAdjust);
				int focus_cost_with_mod = def.m_FocusSelfAdjust + GetActionModContainerResultInt(def.m_Name, ActionModifier.Result.FocusSelfAdjust);

				
				button.SetStats(damage_with_mod, focus_loss_with_mod, stun_with_mod, def.m_BaseToHitChance + GetActionModContainerResultFloat(def.m_Name, ActionModifier.Result.HitChanceAdjust), ammoNeeded, focus_cost_with_mod, GetAttackActionTimes(def), container.m_CombinedDescriptions, container.m_CombinedHealthStrings, container.m_CombinedFocusStrings, container.m_CombinedStunStrings, container.m_CombinedHitStrings, def.m_TargetPush > 0);
				
				// Each failed check sets its own disable reason on the button, so several reasons
				// can be active at once.
				if (!IsActorTargetable(def, target, out string non_target_string))
				{
					button.SetButtonInteractable(false, ActionButton.s_NoValidTargets, non_target_string);
				}

				if (HasWeapon() && def.m_WeaponName == m_Weapon.m_Name)
				{
					if(m_Weapon.m_Ammunition < def.m_AmmunitionUsed)
					{
						I2.Loc.LocalizedString desc = "Game/HUD_label_51";
						button.SetButtonInteractable(false, ActionButton.s_NoAmmunition, desc);
					}
				}

				if(m_Focus < def.m_FocusSelfMin || m_Focus > def.m_FocusSelfMax)
				{
					I2.Loc.LocalizedString desc = "Game/HUD_label_52";
					button.SetButtonInteractable(false, ActionButton.s_SelfFocus, desc);
				}

				if (!StateCheck((int)def.m_SelfRequireState))
				{
					I2.Loc.LocalizedString desc = "Game/HUD_label_53";
					button.SetButtonInteractable(false, ActionButton.s_InvalidState, desc);
				}
			}
		}

		button_display.SetTarget(target.GetHeadTransform());
		button_display.RebuildLayout();
		button_display.CleanUpNavigation();
	}
	/// <summary>
	/// Splits an action's execution points into intervals: e.g. points 0.4 and 1.0 with a 1.5
	/// duration give "0.4", "0.6", "0.5". Needs at least one execution point, since the last entry
	/// reads the final one.
	/// </summary>
	private string[] GetAttackActionTimes(ActionDefinition action_def)
	{
		string[] result = new string[(action_def.m_ExecutionPoints.Length + 1)];
		float[] timings = action_def.m_ExecutionPoints;
		for (int i0 = 0; i0 < timings.Length; i0++)
		{
			if (i0 == 0)
			{
				result[i0] = timings[i0].ToString("0.0");
			}
			else
			{
				result[i0] = (timings[i0] - timings[i0 - 1]).ToString("0.0");
			}
		}

		result[(result.Length - 1)] = (action_def.m_Duration - timings[(timings.Length - 1)]).ToString("0.0");

		return result;
	}

	/// <summary>
	/// Refreshes the fixed player buttons from current state, focus, health resource and ammo; each
	/// check sets one disable reason per button.
	/// </summary>
	private void UpdatePlayerStaticActionButtons()
	{
		PlayerStatDisplay display = m_StatDisplay as PlayerStatDisplay;
		for (int i0 = 0; i0 < m_PlayerActionButtonNames.Length; i0++)
		{
			string button_name = m_PlayerActionButtonNames[i0];
			ActionDefinition def = GetActionDefinitionByName(button_name);
			if (string.IsNullOrEmpty(def.m_Name))
			{
				continue;
			}
			// Buttons that add a state are shown only while that state's required state holds.
			if (def.m_SelfAddState != 0)
			{
				display.SetActionButtonVisible(button_name, StateCheck((int)def.m_SelfRequireState));
			}

			display.SetActionButtonInteractible(button_name, true, ActionButton.s_ActionInProgress);
			display.SetActionButtonInteractible(button_name, StateCheck((int)def.m_SelfRequireState), ActionButton.s_InvalidState);

			bool focus_meets_def_min_max = false;
			// The ReloadZeroFocusReq suit power lets reload ignore its focus range.
			if (def.m_SpecificActionType == SpecificActionType.Reload && m_SuitPowers.Contains(SuitPower.ReloadZeroFocusReq))
			{
				focus_meets_def_min_max = true;
			}
			else if (m_Focus >= def.m_FocusSelfMin && m_Focus <= def.m_FocusSelfMax)
			{
				focus_meets_def_min_max = true;
			}

			I2.Loc.LocalizedString desc = "Game/HUD_label_52";
			display.SetActionButtonInteractible(button_name, focus_meets_def_min_max, ActionButton.s_SelfFocus, desc);

			if (def.m_UseHealthResource)
			{
				// Healing needs at least one health resource and health below the cap.
				bool can_heal = (m_HealthResource > 0) && (m_Health < GetMaxHealth());
				I2.Loc.LocalizedString null_health_desc = "Game/HUD_label_4";
				display.SetActionButtonInteractible(button_name, can_heal, ActionButton.s_InvalidDefinitionCriteria, null_health_desc);
			}

			if (def.m_FocusSelfAdjust > 0)
			{
				bool has_refocus = m_Focus < GetMaxFocus();
				display.SetActionButtonInteractible(button_name, has_refocus, ActionButton.s_InvalidDefinitionCriteria);
			}	

			if (def.m_ReloadGun && HasWeapon())
			{
				I2.Loc.LocalizedString can_reload_string = "";
				bool can_reload = true;
				// Reload is blocked with a full clip or with no clips left.
				if (m_Weapon.m_Ammunition == m_Weapon.GetWeaponData().m_ShotsPerClip)
				{
					can_reload_string = "Game/HUD_label_54";
					can_reload = false;
				}
				else if (m_Weapon.m_Clips == 0)
				{
					can_reload_string = "Game/HUD_label_51";
					can_reload = false;
				}

				display.SetActionButtonInteractible(button_name, can_reload, ActionButton.s_InvalidDefinitionCriteria, can_reload_string);
			}

		}
	}
	/// <summary>
	/// Makes the named definition current and previews it; attacks build a paused attack preview,
	/// waits a paused wait, and other types only preview the self cost.
	/// </summary>
	public void PrepAction(string name)
	{
		if (!m_Initialized)
		{
			return;
		}
		HideMovePath();
		HideHoverObject();
		ActionDefinition def = GetActionDefinitionByName(name);
		m_CurrentActionDefinition = def;
		PreviewDamage(GetHealthSelfAdjust(), GetFocusSelfAdjust());
		
		switch (m_CurrentActionDefinition.m_ActionType)
		{
			case ActionType.Attack:
			{
				PrepAttack();
				break;
			}
			case ActionType.Wait:
			{
				UpdateActionModifiersForTarget(null);
				DoWait(m_CurrentActionDefinition, pause_complete: true);
				break;
			}
			default:
				break;
		}
	}
	/// <summary>
	/// Makes the move definition current and enters hex selection for a move, dropping any targeted
	/// actor.
	/// </summary>
	public void PrepMove()
	{
		m_CurrentActionDefinition = m_CurrentMoveDefinition;
		
		UpdateActionModifiersForTarget(null);
		m_SelectingHex = true;
		m_SelectingHexMove = true;
		m_TargetingActorName = null;
		m_HoveringActorName = null;
	}
	/// <summary>
	/// Builds the paused attack preview against m_TargetingActorName, with target damage preview
	/// and any push or rotation hex choices.
	/// </summary>
	public void PrepAttack()
	{
		//update shooting angle line
		if (StateCheck((int)ActorState.STANDING) && m_CurrentActionDefinition.m_AmmunitionUsed > 0)
		{
			// A standing shot shows a 60-degree wedge: two 5-unit lines at +30 and -30 degrees
			// from facing, meeting at the player.
			m_ShootAngleLine.SetPosition(0, (Quaternion.AngleAxis(30f, Vector3.up) * transform.forward) * 5f + transform.position);
			m_ShootAngleLine.SetPosition(1, transform.position);
			m_ShootAngleLine.SetPosition(2, (Quaternion.AngleAxis(-30f, Vector3.up) * transform.forward) * 5f + transform.position);
		}
		else
		{
			HideShootAngleLine();
		}

		CompActor target = timeline_handler.GetActorByName(m_TargetingActorName) as CompActor;

		if (m_CurrentActionDefinition.m_TargetPush != 0 || m_CurrentActionDefinition.m_RotateSelfAroundTarget)
		{
			PrepAttackMovePoints(target);
		}

		// (-1, -1) means the attacker does not move; it is replaced with an adjacent hex only when
		// the action moves adjacent and the target is two hexes away.
		HexCoordinates attacker_move_location = new HexCoordinates(-1, -1);
		if (m_CurrentActionDefinition.m_MoveAdjacentToTarget && GetDistanceToActor(target) == 2)
		{
			attacker_move_location = GetAdjacentStepCoordinates(target);
		}
		
		int damage_multiplier = target.GetActorDefinition().m_IgnoreHealthMeleeDamage && Actor.IsActionMelee(m_CurrentActionDefinition.m_SpecificActionType) ? 0 : 1;
		int damage = (m_CurrentActionDefinition.m_Damage + GetActionModContainerResultInt(m_CurrentActionDefinition.m_Name, ActionModifier.Result.HealthTargetAdjust)) * damage_multiplier;
		int focus = m_CurrentActionDefinition.m_FocusTargetAdjust + GetActionModContainerResultInt(m_CurrentActionDefinition.m_Name, ActionModifier.Result.FocusTargetAdjust);
		target.PreviewDamage(-damage, focus);
		DoAttack(m_CurrentActionDefinition, target, attacker_move: attacker_move_location, pause_complete: true);

	}

	/// <summary>
	/// Rotation points are computed before push points, so when both apply the push list replaces
	/// the rotation list before the visuals are updated.
	/// </summary>
	private void PrepAttackMovePoints(CompActor target)
	{
		if (m_CurrentActionDefinition.m_RotateSelfAroundTarget)
		{
			UpdatePossibleSelfRotationPoints(target);
		}

		if (m_CurrentActionDefinition.m_TargetPush > 0)
		{
			UpdatePossibleTargetPushPoints(target);
		}

		UpdatePushRotationVisuals(m_PossibleTargetMovePoints);
		
	}
	protected void UpdatePossibleTargetRotationPoints(Actor target)
	{
		m_PossibleTargetMovePoints = GetRotationPointsForTarget(target, m_CurrentActionDefinition.m_TargetRotation);
	}
	protected void UpdatePossibleTargetPushPoints(Actor target)
	{
		m_PossibleTargetMovePoints = GetPushPointsForAttacker(target, m_CurrentActionDefinition.m_TargetPush);
	}
	protected void UpdatePossibleSelfRotationPoints(Actor target)
	{
		m_PossibleTargetMovePoints = GetSelfRotationPointsAroundTarget(target);
		UpdateStarLines(target);
	}

	/// <summary>
	/// Creates the floating cancel button anchored on the target; DestroyCancelButton removes it.
	/// </summary>
	private void DisplayCancelButton(Actor target)
	{
		GameObject prefab_obj = Instantiate((GameObject)Resources.Load("Action/Prefabs/FloatingCancel", typeof(GameObject)));
		m_CancelButton = prefab_obj.GetComponentInChildren<PlayerButton>();
		m_CancelButton.InitializeOnLocation(target.transform, GetCamera(), LevelHandler.Instance.GetTargetContainer());
	}
	private void DestroyCancelButton()
	{
		if (m_CancelButton)
		{
			m_CancelButton.Destroy();
		}
	}
	/// <summary>
	/// True when any computer actor on the timeline is a valid target for the definition.
	/// </summary>
	private bool AnyValidTargetsForDefinition(ActionDefinition action_def)
	{
		List<Actor> actors = timeline_handler.GetActorList();
		for (int i0 = 0; i0 < actors.Count; i0++)
		{
			Actor actor = actors[i0];
			if (actor.IsComp() && IsActorTargetable(action_def, actor, out string str))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs when a player action finishes: pauses the timeline, rebuilds move options and buttons,
	/// saves the level and restarts the chess clock; a dead player skips all of it.
	/// </summary>
	public override void CompleteAction()
	{
		base.CompleteAction();
		
		if (IsDead())
		{
			return;
		}

		UpdateMoveActionDefinitionFromState();
		EventSystem.current.SetSelectedGameObject(null);
		timeline_handler.PauseTimeline();
		GridRenderer.Instance.SetMoveSelection(GetLocation(), GetMoveRange(), m_CurrentMoveDefinition.m_MovePattern, true, interrupt_effect: false);
		UpdateStarLines(null);
		UpdatePlayerStaticActionButtons();

		// The player's turn ends here, so the level is saved.
		LevelHandler.Instance.SaveLevel();
		LevelHandler.Instance.CheckProceedLevel();
		UpdateShootingIndicators();
		// The coroutine checks the selected button one frame later.
		StartCoroutine(DelayAfterCompleteAction());
		UpdateHexWeighting();
		RefreshSortedActorList();
		CheckMeleeTutorial();
		CanvasRoot.Instance.ChessClock.StartTimer();
	}
	/// <summary>
	/// After one frame, re-sends pointer enter to a selected action button still under the pointer,
	/// so its preview reappears once the action ends.
	/// </summary>
	private IEnumerator DelayAfterCompleteAction()
	{
		yield return null;
		GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;
		if ((bool)selectedGameObject && (bool)selectedGameObject.GetComponent<ActionButton>() && selectedGameObject.GetComponent<ActionButton>().GetPointerHovering())
		{
			selectedGameObject.GetComponent<ActionButton>().OnPointerEnter(null);
		}
	}
	/// <summary>
	/// A hit resets the nudge to 0; each miss adds 0.05, so three misses in a row give 0.15.
	/// </summary>
	protected override void AttackHit()
	{
		m_PercentNudge = 0;
		timeline_handler.RegisterPlayerAttackHit(m_Weapon);
	}
	protected override void AttackMiss()
	{
		m_PercentNudge += 0.05f;
	}
	/// <summary>
	/// After an interrupt, either runs the queued stun action and keeps the timeline playing, or
	/// returns the player to the interrupt return hex and pauses for input.
	/// </summary>
	public override void ExecuteInterrupt()
	{
		base.ExecuteInterrupt();
		m_HexHovering = null;
		m_PossibleTargetMovePoints.Clear();
		UpdateMoveActionDefinitionFromState();
		UpdatePlayerStaticActionButtons();
		LevelHandler.Instance.UpdatePlayerRoom(m_VisibleRooms);

		// The interrupt pointer aims at the actor that interrupted, if one is named.
		if (!string.IsNullOrEmpty(m_LastInterrupter))
		{
			m_InterruptPointer.SetTarget(timeline_handler.GetActorByName(m_LastInterrupter).GetInterfaceTargetBase());
		}
		else
		{
			m_InterruptPointer.SetTarget(null);
		}
		
		// A cued stun is played straight away; it is cleared here so it runs once.
		if (m_NextForcedAction != null && !string.IsNullOrEmpty(m_NextForcedAction.m_Name))
		{
			SetCurrentActionDefinition(m_NextForcedActionDef);
			DoAction(m_NextForcedAction, m_CurrentActionDefinition);
			timeline_handler.PlayTimeline();
			m_NextForcedAction = null;
			m_NextForcedActionDef = default(ActionDefinition);
			UpdateStarLines(null);
			m_InterruptPointer.SetTarget(null);
			(m_StatDisplay as PlayerStatDisplay).SetAllActionButtonsInteractible(false, ActionButton.s_ActionInProgress);
			GridRenderer.Instance.UpdateNearbyVisibleHexes(GetLocation(), StateCheck((int)ActorState.CROUCHING));
            locationChangedEvent.Invoke();
            return;
		}

		//crouch back
		if(StateCheck((int)ActorState.CROUCHING))
		{
			m_ActorPlayable.UpdateWithSingleClip(m_ActorDefinition.m_CrouchClipIdle, 0f);
			m_ActorPlayable.UpdateTime(0.05f);
		}
		SetLocation(m_InterruptReturn);
		timeline_handler.PauseTimeline();
		GridRenderer.Instance.SetMoveSelection(GetLocation(), GetMoveRange(), m_CurrentMoveDefinition.m_MovePattern, true, interrupt_effect: true);
		UpdateStarLines(null);
		UpdateShootingIndicators();
		RefreshSortedActorList();
		CheckMeleeTutorial();
		CanvasRoot.Instance.ChessClock.StartTimer();
		
		// A dead player keeps the timeline playing instead of waiting for input.
		if (IsDead())
		{
			timeline_handler.PlayTimeline();
		}

		GridRenderer.Instance.UpdateNearbyVisibleHexes(GetLocation(), StateCheck((int)ActorState.CROUCHING));
        locationChangedEvent.Invoke();
    }
    /// <summary>
    /// True while a stun from ReceiveStun is still waiting for ExecuteInterrupt.
    /// </summary>
    protected override bool HasPostInterruptActionCued()
	{
		return m_NextForcedAction != null;
	}
	public override void OpenedDoor()
	{
		GridRenderer.Instance.UpdateNearbyVisibleHexes(GetLocation(), StateCheck((int)ActorState.CROUCHING));
	}
	/// <summary>
	/// Each location change refreshes visibility, triggers, rooms and world buttons, checks level
	/// exit, counts one hex of distance and rebuilds the target list before the base handler runs.
	/// </summary>
	protected override void LocationChanged()
	{
		GridRenderer renderer = GridRenderer.Instance;
		renderer.UpdateNearbyVisibleHexes(GetLocation(), StateCheck((int)ActorState.CROUCHING));
		renderer.CheckTriggerHexes(GetLocation());

		LevelHandler level_handler = LevelHandler.Instance;
		UpdateVisibleRooms();
		level_handler.UpdatePlayerRoom(m_VisibleRooms);
		level_handler.UpdateWorldButtonVisibility();
		level_handler.CheckProceedLevel();
		LevelStats.GetCurrentLevelStats().AddIntStat(LevelStats.IntStat.DistanceTravelled, 1);
		RefreshSortedActorList();
        locationChangedEvent.Invoke();
        base.LocationChanged();
    }
    protected override void ChildCompleteMove()
    {

    }
	/// <summary>
	/// After a kill, clears targeting and hides stats, paths and highlights on every computer
	/// actor.
	/// </summary>
	public override void CompletedKill(Actor victim)
	{
		base.CompletedKill(victim);
		
		m_TargetingActorName = null;
		m_HoveringActorName = null;
		List<Actor> actors = timeline_handler.GetActorList();
		foreach(Actor a in actors)
		{
			if (a.IsComp())
			{
				CompActor ca = (CompActor)a;
				ca.SetStatVisiblity(false);
				ca.SetMovePathVisibility(false);
				ca.SetInterfaceTargetHovered(false);
			}
		}
		TimelineHandler.Instance.HideTimelineLeader();
	}
	
	/// <summary>
	/// On death the timeline keeps playing so others finish, and the player's UI is closed.
	/// </summary>
	protected override void Die(Weapon weapon)
	{
		base.Die(weapon);
		ActionButtonDisplay.Instance.SetContainerVisibility(false);
		timeline_handler.PlayTimeline();
		DestroyCancelButton();
		HideStarLines();
		m_InterruptPointer.SetTarget(null);
		CanvasRoot.Instance.SetGameplayScreenActive(false);
	}
	protected override void PostDeathTimer()
	{ 
		TimelineHandler.Instance.MenuSetPause(true, true, false);
		LevelHandler.Instance.OpenLevelLostScreen();
		m_PlayerDeathEvent.Post(gameObject);
	}
	public override void StepDeathTimer(float step)
	{
		//we do nothing here
	}
	
	/// <summary>
	/// A positive stun that can interrupt the incoming action queues a wait of stun_amount seconds,
	/// built from the hidden stun definition, for ExecuteInterrupt to play.
	/// </summary>
	public override void ReceiveStun(Actor instigator, float stun_amount, SpecificActionType incoming_action)
	{
		if (stun_amount > 0f && CanInterrupt(incoming_action))
		{
			ActionDefinition stun_def = GetActionDefinitionByName("_hidden_stun");
			WaitAction forced_action = new WaitAction();
			m_NextForcedActionDef = stun_def;
			forced_action.m_Duration = stun_amount;
			forced_action.m_ActorName = name;
			forced_action.m_PauseOnComplete = true;
			forced_action.m_Name = stun_def.m_DisplayName;
			forced_action.m_Term = stun_def.m_NameTerm.mTerm;
			forced_action.m_ExecutionPoints = GetExecutionPoints(stun_def.m_ExecutionPoints, forced_action.m_Duration);
			forced_action.m_ExecutionTexts = null;
			m_NextForcedAction = forced_action;
		}
		base.ReceiveStun(instigator, stun_amount, incoming_action);
	}
	/// <summary>
	/// Picks the move definition for the current state: the first Move definition whose state and
	/// focus range pass, or dodge when standing next to a melee attacker.
	/// </summary>
	void UpdateMoveActionDefinitionFromState()
	{
		bool is_adjacent_melee = AdjacentMeleeingActor();
		// Crouching players and players without an adjacent melee attacker use the normal move
		// list.
		if (StateCheck((int)ActorState.CROUCHING) || !is_adjacent_melee)
		{
			for (int i0 = 0; i0 < m_ActionDefs.Count; i0++)
			{
				ActionDefinition def = m_ActionDefs[i0];
				if (def.m_ActionType == ActionType.Move)
				{
					if (StateCheck((int)def.m_SelfRequireState) && m_Focus >= def.m_FocusSelfMin && m_Focus <= def.m_FocusSelfMax)
					{
						m_CanMove = true;
						m_CurrentMoveDefinition = def;
						m_MoveCursorTooltip.UpdateInfo(m_CurrentMoveDefinition.m_NameTerm, GetMoveDefFocusAdjust());
						return;
					}
				}
			}
		}
		else
		{
			ActionDefinition dodge_def = GetActionDefinitionByName("dodge");
			// Dodge needs at least its minimum focus; below that the player cannot move.
			if (m_Focus < dodge_def.m_FocusSelfMin) {
				m_CanMove = false;
				m_CurrentMoveDefinition = default(ActionDefinition);
				m_MoveCursorTooltip.UpdateInfo(m_CurrentMoveDefinition.m_NameTerm, GetMoveDefFocusAdjust());
				return;
			}
			m_CanMove = true;
			m_CurrentMoveDefinition = dodge_def;
			m_MoveCursorTooltip.UpdateInfo(m_CurrentMoveDefinition.m_NameTerm, GetMoveDefFocusAdjust());
			return;
		}

		// Reached when no Move definition passes its checks.
		I2.Loc.LocalizedString str = "Game/HUD_label_23";
		m_MoveCursorTooltip.UpdateInfo(str, 0);
		HideHoverObject();
		m_CurrentMoveDefinition = default(ActionDefinition);
	}
	/// <summary>
	/// Parks the tooltip far off screen instead of disabling it; safe to call before Initialize
	/// creates it.
	/// </summary>
	private void HideHoverObject()
	{
		if (!m_MoveCursorTooltip)
		{
			return;
		}
		m_MoveCursorTooltip.SetPosition(new Vector3(10000, 10000, 10000));
	}
	/// <summary>
	/// Roll gains one hex with the RollDistIncrease suit power, e.g. a range of 3 becomes 4.
	/// </summary>
	protected override int GetMoveRange()
	{
		if (!m_CanMove)
		{
			return 0;
		}

		ActionDefinition def = m_CurrentMoveDefinition;
		if (def.m_SpecificActionType == SpecificActionType.Roll && m_SuitPowers.Contains(SuitPower.RollDistIncrease))
		{
			return def.m_MoveRange + 1;
		}
		return def.m_MoveRange;
	}
	public void SetMoveLineDark(bool value)
	{
		if (value)
		{
			m_PathLine.startColor = Color.black;
			m_PathLine.endColor = Color.black;
		}
		else
		{
			m_PathLine.startColor = Color.white;
			m_PathLine.endColor = Color.white;
		}
	}
	/// <summary>
	/// Marks the given hexes as selectable on the grid.
	/// </summary>
	private void UpdatePushRotationVisuals(List<HexCoordinates> hex_list)
	{
		ClearPushRotationObjects();

		GridRenderer.Instance.SetHexesSelectableForMove(hex_list);
	}
	
	private void ClearPushRotationObjects()
	{
	}

	/// <summary>
	/// Moves all three points far away instead of disabling the line renderer.
	/// </summary>
	private void HideShootAngleLine()
	{
		m_ShootAngleLine.SetPosition(0, new Vector3(1000f, 1000f, 1000f));
		m_ShootAngleLine.SetPosition(1, new Vector3(1000f, 1000f, 1000f));
		m_ShootAngleLine.SetPosition(2, new Vector3(1000f, 1000f, 1000f));
	}
	/// <summary>
	/// Works out where the attacker and target end up for a chosen hex; (-1, -1) means that side
	/// does not move. Rotation only moves the attacker.
	/// </summary>
	private void GetAttackMoveLocations(HexCoordinates query_hex, out HexCoordinates attacker_hex, out HexCoordinates target_hex)
	{
		attacker_hex = new HexCoordinates(-1, -1);
		target_hex = new HexCoordinates(-1, -1);

		if(m_CurrentActionDefinition.m_RotateSelfAroundTarget)
		{
			attacker_hex = query_hex;
			return;
		}

		if(m_CurrentActionDefinition.m_TargetPush > 0)
		{
			attacker_hex = query_hex;
			target_hex = GetTargetDestinationOnPush(query_hex, m_PossibleTargetMovePoints);
		}
	}

	/// <summary>
	/// Breadth-first search from the player's hex over hexes that can be entered; blacklist acts as
	/// the queue and whitelist as the visited set, and each new hex records its parent in
	/// m_GridPathMap.
	/// </summary>
	private void UpdateGridPathMap()
	{
		m_GridPathMap.Clear();
		HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();
		List<HexCoordinates> whitelist = new List<HexCoordinates>();
		List<HexCoordinates> blacklist = new List<HexCoordinates>();
		blacklist.Add(GetLocation());
		whitelist.Add(GetLocation());
		
		m_GridPathMap.Add(GetLocation(), new HexCoordinates(-1, -1));
		while(blacklist.Count > 0)
		{
			HexCoordinates p1 = blacklist[0];
			whitelist.Add(p1);
			blacklist.RemoveAt(0);

			List<HexCoordinates> list = hex_grid.GetHexObject(p1).GetHex().GetNeighborCoordsAsList();
			foreach(Hex hex in hex_grid.GetHexList(list))
			{
				HexCoordinates c0 = hex.GetCoords();
				if (whitelist.Contains(c0) || blacklist.Contains(c0) || !hex.CanMoveInto())
				{
					continue;
				}
				blacklist.Add(c0);
				m_GridPathMap.Add(c0, p1);
			}
		}
	}
	/// <summary>
	/// Walks parents from start back to the player's hex, stopping at the (-1, -1) root; start must
	/// be a key from the last UpdateGridPathMap, or the dictionary lookup throws.
	/// </summary>
	public List<HexCoordinates> GetPathToPlayer(HexCoordinates start)
	{
		//traverse backwards
		List<HexCoordinates> list = new List<HexCoordinates>();
		HexCoordinates p0 = start;
		list.Add(p0);
		while (true)
		{
			HexCoordinates coord = m_GridPathMap[p0];
			if(coord.X == -1)
			{
				break;
			}
			list.Add(coord);
			p0 = coord;
		}
		return list;
	}
	public void UpdateHexWeighting(int map_range = 8)
	{
	}
	
	public List<int> GetVisibleRooms()
	{
		return m_VisibleRooms;
	}
	/// <summary>
	/// Collects the distinct room IDs of all visible cells, in first-seen order.
	/// </summary>
	private void UpdateVisibleRooms()
	{
		m_VisibleRooms = new List<int>();
		List<Hex> visible_cells = GridRenderer.Instance.GetHexGrid().GetVisibleCells();
		foreach (Hex hex in visible_cells)
		{
			if (!m_VisibleRooms.Contains(hex.GetRoom()))
			{
				m_VisibleRooms.Add(hex.GetRoom());
			}
		}
	}
	protected override void StepReplayMove(ReplayMove marker)
	{
		base.StepReplayMove(marker);
	}

	public Camera GetCamera()
	{
		return m_MainCam;
	}
	public void SetPointerOverFloatingButton(bool value)
	{
		m_PointerOverFloatingButton = value;
	}
	/// <summary>
	/// Entering UI while planning drops the hovered hex and any move preview.
	/// </summary>
	public void SetPointerOverInterface(bool value)
	{
		m_PointerOverInterface = value;
		if(value && !timeline_handler.GetIsPlaying())
		{
			HideMovePath();
			HideHoverObject();
			m_HexHovering = null;
			ClearMoveAction();
		}
	}
	/// <summary>
	/// Entering the attack button display collapses other hovers and shows the targeted actor's
	/// stats again.
	/// </summary>
	public void SetPointerEnteredActionButtonDisplay(bool value)
	{
		if (value && !string.IsNullOrEmpty(m_TargetingActorName) && m_TargetingActorName != GetName()) {
            HideAllActorHover(true);
            (TimelineHandler.Instance.GetActorByName(m_TargetingActorName) as CompActor).ShowActorHoverStats(true);
        }
	}
	public void SetPaused(bool value)
	{
		m_Paused = value;
	}

	/// <summary>
	/// Shows the melee tutorial when any computer actor is adjacent and its current action is
	/// melee.
	/// </summary>
	private void CheckMeleeTutorial()
	{
		foreach(Actor act in TimelineHandler.Instance.GetActorList())
		{
			if (!act.IsComp())
			{
				continue;
			}

			if (HexHelper.Distance(act.GetLocation(), GetLocation()) == 1 && Actor.IsActionMelee(act.GetCurrentSpecificActionType()))
			{
				TutorialHandler.Instance.DisplayTutorial("tutorialmelee");
			}
		}
	}

	public List<SuitPower> GetSuitPowers()
	{
		return m_SuitPowers;
	}

	/// <summary>
	/// Joystick input wins, then keyboard, mouse buttons or mouse movement switch back to mouse
	/// mode; with no input the mode stays the same. The cursor shows whether the mode is mouse as
	/// of the start of this frame.
	/// </summary>
	private void UpdateInputMode()
	{
		IList<Joystick> joysticks = PlayerInput.controllers.Joysticks;

		Cursor.visible = m_InputMode == InputMode.Mouse;
		foreach (var item in joysticks)
		{
			if (item.PollForFirstElement().success)
			{
				m_InputMode = InputMode.Gamepad;
				return;
			}
        }

		ControllerPollingInfo keyboard_info = PlayerInput.controllers.Keyboard.PollForFirstElement();
		if(keyboard_info.success)
		{
			SetGamepadMode(GamepadMode.Default);
			m_InputMode = InputMode.Mouse;
			return;
		}

		ControllerPollingInfo mouse_info = PlayerInput.controllers.Mouse.PollForFirstElement();
		if(mouse_info.success)
		{
			SetGamepadMode(GamepadMode.Default);
			m_InputMode = InputMode.Mouse;
			return;
		}

		if (PlayerInput.controllers.Mouse.GetAxis(0) != 0f || PlayerInput.controllers.Mouse.GetAxis(1) != 0f)
		{
			SetGamepadMode(GamepadMode.Default);
			m_InputMode = InputMode.Mouse;
			return;
		}
	}

	/// <summary>
	/// Gamepad only: a focus button opens the player buttons, and cancel from either button mode
	/// returns to default and cancels the pending action.
	/// </summary>
	private void UpdateGamepadMode()
	{
		if (m_InputMode != InputMode.Gamepad)
		{
			return;
		}

		switch (m_GamepadMode)
		{
			case GamepadMode.Default:
				if (PlayerInput.GetButtonDown("FocusPlayerActions"))
				{
					SetGamepadMode(GamepadMode.PlayerButtons);
				}
				break;
			case GamepadMode.PlayerButtons:
				if (PlayerInput.GetButtonDown("UICancel"))
				{
					SetGamepadMode(GamepadMode.Default);
					CancelAction();
				}
				break;
			case GamepadMode.AttackButtons:
				if (PlayerInput.GetButtonDown("UICancel"))
				{
					SetGamepadMode(GamepadMode.Default);
					CancelAction();
				}
				break;
		}
	}
	/// <summary>
	/// Switches Rewired maps: all are disabled, then only map 1, 4 or 5 is enabled for the new
	/// mode; Default also deselects UI and closes the attack buttons.
	/// </summary>
	private void SetGamepadMode(GamepadMode mode_result)
	{

		if (m_GamepadMode == mode_result)
		{
			return;
		}
		m_GamepadMode = mode_result;
		PlayerInput.controllers.maps.SetAllMapsEnabled(false);
		
		switch (m_GamepadMode)
		{
			case GamepadMode.Default:
				PlayerInput.controllers.maps.SetMapsEnabled(true, 1);
				EventSystem.current.SetSelectedGameObject(null);
				ActionButtonDisplay.Instance.SetContainerVisibility(false);
				m_HoveringActor = false;
				m_ShowingActionButtons = false;
				break;
			case GamepadMode.PlayerButtons:
				(m_StatDisplay as PlayerStatDisplay).LoadFirstGamepadObject();
				PlayerInput.controllers.maps.SetMapsEnabled(true, 4);
				break;
			case GamepadMode.AttackButtons:
				PlayerInput.controllers.maps.SetMapsEnabled(true, 5);
				ActionButtonDisplay.Instance.LoadFirstGamepadObject();
				break;
			default:
				break;
		}
	}
	public InputMode GetInputMode()
	{
		return m_InputMode;
	}
	/// <summary>
	/// A gamepad aims from a fixed viewport point, centred horizontally and a third up from the
	/// bottom.
	/// </summary>
	private Ray GetInputRay()
	{
		if(m_InputMode == InputMode.Gamepad)
		{
			return m_MainCam.ViewportPointToRay(new Vector3(0.5f, 0.33f, 0f));
		}

		return m_MainCam.ScreenPointToRay(Input.mousePosition);
	}
	/// <summary>
	/// Next and previous targets pan the camera through actors sorted by distance, wrapping at both
	/// ends; the first press after a reset jumps to the actor nearest the camera instead of
	/// stepping.
	/// </summary>
	private void SeekNextPreviousActors()
	{
		if(PlayerInput.GetButtonDown("NextTarget"))
		{
			if (m_SortedActorIndex == -1)
			{
				RefreshSortedActorList();
			}
			else
			{
				m_SortedActorIndex++;
				if (m_SortedActorIndex >= m_DistanceSortedActorList.Count)
				{
					m_SortedActorIndex = 0;
				}
			}

			if(m_DistanceSortedActorList.Count == 0)
			{
				return;
			}
			CameraHandler.Instance.SetPanDestination(m_DistanceSortedActorList[m_SortedActorIndex].transform.position);
		}

		if (PlayerInput.GetButtonDown("PreviousTarget"))
		{
			if (m_SortedActorIndex == -1)
			{
				RefreshSortedActorList();
			}
			else
			{
				m_SortedActorIndex--;
				if (m_SortedActorIndex < 0)
				{
					m_SortedActorIndex = m_DistanceSortedActorList.Count - 1;
				}
			}

			if (m_DistanceSortedActorList.Count == 0)
			{
				return;
			}
			CameraHandler.Instance.SetPanDestination(m_DistanceSortedActorList[m_SortedActorIndex].transform.position);
		}

		//disable gamepad pan mode if the left thumb stick is moved
		if (PlayerInput.GetAxis("CameraForward") != 0 && PlayerInput.GetAxis("CameraRight") != 0)
		{
			m_SortedActorIndex = -1;
		}
	}
	/// <summary>
	/// Lists other actors with line of sight to the player, sorted by hex distance from the player,
	/// and sets the index to the one nearest the camera's pan point; every actor, the player
	/// included, runs CheckClose.
	/// </summary>
	private void RefreshSortedActorList()
	{

		m_DistanceSortedActorList.Clear();
		//create list
		foreach (Actor act in timeline_handler.GetActorList())
		{
			if (act != this)
			{
				if (act.CanGetLineOfSightToPlayer(false))
				{
					m_DistanceSortedActorList.Add(act);
				}
			}
			act.CheckClose();
		}

		//sort list
		m_DistanceSortedActorList = m_DistanceSortedActorList.OrderBy(x => HexHelper.Distance(x.GetLocation(), GetLocation())).ToList();
		HexCoordinates panned_coords = HexHelper.GetCoordsFromPosition(CameraHandler.Instance.GetPanPosition());
		int lowestDist = 10000;
		m_SortedActorIndex = 0;
		for (int i0 = 0; i0 < m_DistanceSortedActorList.Count; i0++)
		{
			int dist = HexHelper.Distance(panned_coords, m_DistanceSortedActorList[i0].GetLocation());
			if (dist < lowestDist)
			{
				lowestDist = dist;
				m_SortedActorIndex = i0;
			}
		}
	}
	/// <summary>
	/// Places each shooter's indicator half a unit from the player along the vector to that
	/// shooter, pointing back along it, and shows it only if the shooter is visible.
	/// </summary>
	private void UpdateShootingIndicators()
	{
		for (int i0 = 0; i0 < m_ShootingActors.Count; i0++)
		{
			Vector3 shoot_dir = GetVectorToTarget(m_ShootingActors[i0]);
			GameObject ind = m_ShootingActorIndicators[i0];
			ind.SetActive(m_ShootingActors[i0].VisibleToPlayer());
			ind.transform.position = transform.position + (shoot_dir * 0.5f);
			ind.transform.forward = -shoot_dir;
		}
	}
	public void RegisterShootingActor(Actor value)
	{
		m_ShootingActors.Add(value);
		m_ShootingActorIndicators.Add(GetPoolObj());
		UpdateShootingIndicators();

		// Keeps at least one object in the pool: with one or fewer left a new one is added first,
		// so two become available and one remains after taking from the front.
		GameObject GetPoolObj()
		{
			if(m_ShootingActorIndicatorPool.Count <= 1)
			{
				GameObject prefab = Instantiate(Resources.Load<GameObject>("Actor/Prefabs/ShootTriangle"));
				prefab.transform.SetParent(transform);
				prefab.SetActive(false);
				m_ShootingActorIndicatorPool.Add(prefab);
			}

			GameObject target = m_ShootingActorIndicatorPool[0];
			m_ShootingActorIndicatorPool.RemoveAt(0);
			target.SetActive(true);
			return target;
		}
	}
	/// <summary>
	/// Matches by name; if the name appears more than once, the last match is removed along with
	/// its indicator at the same index.
	/// </summary>
	public void DeRegisterShootingActor(Actor value)
	{
		int found_index = -1;
		for (int i0 = 0; i0 < m_ShootingActors.Count; i0++)
		{
			if (m_ShootingActors[i0].GetName() == value.GetName())
			{
				found_index = i0;
			}
		}
		if (found_index == -1)
		{
			return;
		}
		m_ShootingActors.RemoveAt(found_index);
		m_ShootingActorIndicatorPool.Add(m_ShootingActorIndicators[found_index]);
		m_ShootingActorIndicators[found_index].SetActive(false);
		m_ShootingActorIndicators.RemoveAt(found_index);
		UpdateShootingIndicators();
	}

	/// <summary>
	/// The HealthCapIncrease power adds 4 to max health, e.g. 10 becomes 14.
	/// </summary>
	public override int GetMaxHealth()
	{
		int base_hp = m_ActorDefinition.m_MaxHealth;
		if (m_SuitPowers.Contains(SuitPower.HealthCapIncrease))
		{
			base_hp += 4;
		}
		return base_hp;
	}
	/// <summary>
	/// The FocusCapIncrease power adds 3 to max focus.
	/// </summary>
	public override int GetMaxFocus()
	{
		int base_focus = m_ActorDefinition.m_MaxFocus;
		if (m_SuitPowers.Contains(SuitPower.FocusCapIncrease))
		{
			base_focus += 3;
		}
		return base_focus;
	}
	protected override int GetFocusSelfAdjust()
	{
		int base_cost = base.GetFocusSelfAdjust();
		if (m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Refocus && m_SuitPowers.Contains(SuitPower.RefocusDouble))
		{
			return base_cost = 13;
		}

		// Each matching suit power adds one to the focus adjustment of its action type.
		if (m_SuitPowers.Contains(SuitPower.ParryOneLessFocus) && m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Parry)
		{
			base_cost++;
		}

		if (m_SuitPowers.Contains(SuitPower.DodgeOneLessFocus) && m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Dodge)
		{
			base_cost++;
		}

		if (m_SuitPowers.Contains(SuitPower.RollOneLessFocus) && m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Roll)
		{
			base_cost++;
		}

		return base_cost;
	}
	/// <summary>
	/// The same Dodge and Roll suit power adjustments, applied to the move definition for tooltips.
	/// </summary>
	private int GetMoveDefFocusAdjust()
	{
		int base_cost = m_CurrentMoveDefinition.m_FocusSelfAdjust;
		if (m_SuitPowers.Contains(SuitPower.DodgeOneLessFocus) && m_CurrentMoveDefinition.m_SpecificActionType == SpecificActionType.Dodge)
		{
			base_cost++;
		}

		if (m_SuitPowers.Contains(SuitPower.RollOneLessFocus) && m_CurrentMoveDefinition.m_SpecificActionType == SpecificActionType.Roll)
		{
			base_cost++;
		}

		return base_cost;
	}
	/// <summary>
	/// With the matching power, a shot while the action tags contain "move" gets a -0.2 hit chance
	/// adjustment.
	/// </summary>
	public override float GetHitChanceAdjustment( SpecificActionType action_type)
	{
		if (m_SuitPowers.Contains(SuitPower.IncreaseMovingPenaltyForAttacker) && action_type == SpecificActionType.Shoot	&& m_ActionTags.Contains("move") )
		{
			return -0.2f;
		}
		return 0; 
	}

	protected override int GetPushDistanceMod()
	{
		if(m_SuitPowers.Contains(SuitPower.PushRangeIncrease))
		{
			return 2;
		}

		return 0;
	}

	public override bool HasSuitPower(SuitPower power)
	{
		if (m_SuitPowers.Contains(power))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// A new enemy interrupts the player only during a move, and the interrupt is recorded for
	/// replay; the spotted sound plays either way.
	/// </summary>
	public void AlertOnNewEnemy(Actor instigator)
	{
		if (m_CurrentAction is MoveAction)
		{
			Interrupt(instigator, true, "player sees new enemy", SpecificActionType.None);
			ReplayHandler.Instance.SetInterrupt(GetName(), transform.position, transform.rotation);
		}

		DataLoader.m_GlobalData.m_EnemySpottedEvent.Post(gameObject);	
	}

	public void GetToolTipActionInfo(string hovered_action, out ActionDefinition player_action, out Action target_action)
	{
		player_action = GetActionDefinitionByName(hovered_action);
		target_action = m_Target.GetAction();
	}
	public void GetToolTipActionInfo(out ActionDisplay player_action, out ActionDisplay target_action)
	{
		TimelineHandler th = TimelineHandler.Instance;
		player_action = th.GetDisplayBlockByName(GetName()).GetActionDisplay();
		target_action = th.GetDisplayBlockByName(m_TargetingActorName).GetActionDisplay();
	}

	/// <summary>
	/// Health rises to at least 3 and focus refills: health 1 becomes 3, health 5 stays 5.
	/// </summary>
	public void RefreshStatsOnLevelExit()
	{
		m_Health = Mathf.Max(m_Health, 3);
		m_Focus = GetMaxFocus();
	}

	/// <summary>
	/// Sets the star lines for the current definitions: rotation targets, the six neighbours for
	/// one-hex moves, linear move vectors, or none.
	/// </summary>
	private void UpdateStarLines(Actor target)
	{
		if (m_CurrentActionDefinition.m_BlockingStun)
		{
			HideStarLines();
		}
		else if (m_CurrentActionDefinition.m_RotateSelfAroundTarget && target != null)
		{
			HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();
			List<Vector3> starts = new List<Vector3>();
			List<Vector3> ends = new List<Vector3>();
			for (int i0 = 0; i0 < m_PossibleTargetMovePoints.Count; i0++)
			{
				starts.Add(target.transform.position);
				ends.Add(hex_grid.GetHexObject(m_PossibleTargetMovePoints[i0]).transform.position);
			}

			ShowStarLines(starts, ends);
		}
		else if (m_CurrentMoveDefinition.m_MoveRange == 1)
		{
			// Blocked or occupied neighbours get an end at y = 10000, keeping list indices aligned
			// with neighbours while ShowStarLines hides those lines.
			List<HexCoordinates> excluded = TimelineHandler.Instance.GetHexExclusionListFromStandingActors();
			HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();
			List<HexCoordinates> neighbors = hex_grid.GetHex(GetLocation()).GetNeighborCoordsAsList();
			List<Vector3> starts = new List<Vector3>();
			List<Vector3> ends = new List<Vector3>();
			for(int i0 = 0; i0 < neighbors.Count; i0++)
			{
				starts.Add(transform.position);
				HexObject ho = hex_grid.GetHexObject(neighbors[i0]);
				if (ho != null && ho.GetHex().CanMoveInto() && !excluded.Contains(neighbors[i0]))
				{
					ends.Add(ho.transform.position);
				}
				else
				{
					ends.Add(new Vector3(0f, 10000f, 0f));
				}
			}
			ShowStarLines(starts, ends);
		}
		else if (m_CurrentMoveDefinition.m_MovePattern == MovePattern.Linear)
		{
            GridRenderer.Instance.GetVectorSetForLinearMove(this.GetLocation(), GetMoveRange(), out List<Vector3> starts, out List<Vector3> ends);
			ShowStarLines(starts, ends);
        }
		else
		{
			HideStarLines();
		}
	}

	/// <summary>
	/// Pairs starts and ends by index onto the pooled lines; a missing pair or a y of 10000 at
	/// either end hides that line.
	/// </summary>
	private void ShowStarLines(List<Vector3> starts, List<Vector3> ends)
	{
		for(int i0 = 0; i0 < m_StarLines.Count; i0++)
		{
			if(i0 > starts.Count - 1 || i0 > ends.Count - 1 || starts[i0].y == 10000f || ends[i0].y == 10000f)
			{
				m_StarLines[i0].gameObject.SetActive(false);
				continue;
			}
			m_StarLines[i0].gameObject.SetActive(true);
			m_StarLines[i0].SetPosition(0, starts[i0]);
			m_StarLines[i0].SetPosition(1, ends[i0]);
		}
	}

	private void HideStarLines()
	{
		foreach(LineRenderer lr in m_StarLines)
		{
			lr.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Waits immediately: PrepAction builds the wait through DoWait before ConfirmAction, which
	/// returns early while no current action is set.
	/// </summary>
	public void ChessWait()
	{
		CancelAction();
		PrepAction("wait");
		ConfirmAction();
	}
}
