/*
 * Singleton MonoBehaviour that throws dice for the current Mode and reports what they land on.
 * SetRollDiceMode switches the playlist, camera mode, HUD and gesture recognisers, and in ORDER
 * mode schedules AutoRoll after a timeout. Swipe, tap and shake handlers, or AutoRoll, work out a
 * spawn point and a throw vector and call Roll, which spawns one die for each set mode bit. Roll
 * then polls Rolling until Dice stops moving, and fireDiceResult reports either one value through
 * onDiceOrderResult or converted sides through onDiceResult. Timed steps use Invoke with method
 * names as strings, so renaming those methods silently stops the scheduling.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiceController : MonoBehaviour
{
    private static DiceController instance;

	private bool tapLock = false;

	public delegate void OnDiceResult( DiceSidesSet rollResult );
	public delegate void OnDiceOrderResult( int value );

	/// <summary>
	/// Bit set: each single die has its own bit, and groups such as GERALT and the mutators combine
	/// them with |. Roll and materialNameByMode test single bits with &amp;, while IsRollDiceMode,
	/// isActive and isOrder compare whole values.
	/// </summary>
	public enum Mode
	{
		IDLE      = 0x0000,
		YARPEN    = 0x0001,
		TRIS      = 0x0002,
		DANDELION = 0x0004,
		GERALT_1  = 0x0008,
		GERALT_2  = 0x0010,
		GERALT_3  = 0x0020,
		GERALT    = GERALT_1|GERALT_2|GERALT_3,
		UNIVERSAL_1 = 0x0040,
		UNIVERSAL_2 = 0x0080,
		UNIVERSAL_3 = 0x0100,
		UNIVERSAL   = UNIVERSAL_1|UNIVERSAL_2|UNIVERSAL_3,
		AUTO = 0x0200,
		DEBUG = 0x0400,
		ORDER = 0x0800,
		NONE = 0x1000,
		ANY = 0x2000,

		// mutators:

		UYARPEN   = UNIVERSAL|YARPEN,
		UGERALT   = UNIVERSAL|GERALT,
		UTRIS     = UNIVERSAL|TRIS,
		UDANDELION = UNIVERSAL|DANDELION,
		ALL		  = YARPEN|TRIS|DANDELION|GERALT|UNIVERSAL
	}
	public Mode mode
	{
		get;
		private set;
	}
	/// <summary>
	/// Exact equality, so asking for GERALT while the mode is UGERALT returns false.
	/// </summary>
	public bool IsRollDiceMode( Mode mode )
	{
		return mode==this.mode;
	}
	/// <summary>
	/// Rectangle in world x/y where dice can spawn; OnSwipe and OnTap clamp into it and AutoRoll
	/// picks a random point inside it.
	/// </summary>
	public Vector2 minSpawnPint = new Vector2( -23, -33 );
	public Vector2 maxSpawnPint = new Vector2( 23, 9 );

	public GameObject diceSpawnPoint;
	public Camera diceCamera;
	public UIRollStage	stage;

	/// <summary>
	/// Seconds SetRollDiceMode waits in ORDER mode before throwing the dice itself.
	/// </summary>
	public float orderRollWaitTimeout=10.0f;

	public System.Action onRoll;

	public event OnDiceResult onDiceResult;

	public event OnDiceOrderResult onDiceOrderResult;

    public static DiceController Get
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance is kept; any later duplicate destroys its own game object.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
        }
    }

	public void SetRollDiceMode( Mode mode, bool changePlayList=true )
	{
		// Setting the same mode again returns here, so it neither reschedules AutoRoll nor
		// re-enables input.
		if ( this.mode == mode )
			return;
		this.mode = mode;

		if( changePlayList )
			PlaylistSwitcher.Get.ChangeTo( isActive ? "Battle" : "Game" );

		stage.SetVisible( isOrder );

		BoardCameraController.Get.SetActionMode( isActive );

		if( isActive )
		{
			HUDController.Get.showRollDice();
			// Recognisers come on only after a one second delay.
			Invoke("SetInputRecognisers",1.0f);
		}
		else
		{
			// With no arguments this cancels every pending Invoke on this behaviour, including
			// Rolling, fireDiceResult, UnlockTap and AutoRoll. Result listeners are also dropped,
			// so they must subscribe again for the next active mode.
			CancelInvoke();
			HUDController.Get.renderEmpty();
			Dice.Clear();
			onDiceResult=null;
			SetInputRecognisers();
		}
		BoardCameraController.Get.SetCameraGestures(!isActive);

		CancelInvoke("AutoRoll");
		if( isOrder )
			Invoke("AutoRoll",orderRollWaitTimeout);
	}
	private bool isActive
	{
		get
		{
			// True for every mode except IDLE, NONE included.
			return !(mode == Mode.IDLE);
		}
	}

	private bool isOrder
	{
		get
		{
			// Only an exact ORDER mode counts here, while Roll and fireDiceResult test the ORDER
			// bit.
			return mode == Mode.ORDER;
		}
	}

	private bool isAuto
	{
		get
		{
			return (mode & Mode.AUTO) == Mode.AUTO;
		}
	}

	private void SetInputRecognisers()
	{
		bool isInputEnabled = isActive && !isAuto;
		// While tapLock is set, the first tap is swallowed. The lock clears itself after 0.1 s, so
		// a tap that arrives just as input turns on does not throw the dice.
		tapLock = isInputEnabled;
		if( tapLock )
			Invoke("UnlockTap",0.1f);
		GetComponent<FastSwipeRecognizer>().enabled = isInputEnabled;
		GetComponent<ShakeRecognizer>().enabled = isInputEnabled;
		GetComponent<TapRecognizer>().enabled = isInputEnabled;
	}

	private void UnlockTap()
	{
		tapLock = false;
	}

	/// <summary>
	/// Rolls from a random point in the spawn rectangle with a sideways push toward x = 0. For
	/// example, x = 10 gives move.x between -1 and -3. Force raises the 1 to 3 magnitude to its
	/// minimum of 20.
	/// </summary>
	public void AutoRoll()
	{
		Vector3 spawnPoint = Vector3.zero;
		spawnPoint.z = diceSpawnPoint.transform.position.z;
		spawnPoint.x = Random.Range( minSpawnPint.x, maxSpawnPint.x );
		spawnPoint.y = Random.Range( minSpawnPint.y, maxSpawnPint.y );
		Vector3 move = new Vector3( (1.0f + Random.value*2.0f) * Mathf.Sign(spawnPoint.x) *-1.0f, 0.0f, 0.0f );
		float magnitude = 1+ Random.value*2.0f;
		Roll( spawnPoint, move, magnitude );
	}

	/// <summary>
	/// Returns the material for the first set bit in this order: universal 1 to 3, geralt 1 to 3,
	/// yarpen, tris, dandelion. Returns null when none of these bits is set, as for IDLE, ORDER or
	/// AUTO alone.
	/// </summary>
	public string materialNameByMode( Mode mode )
	{
		if( (mode & Mode.UNIVERSAL_1)!=0 )
			return "d6-universal-1";
		else if( (mode & Mode.UNIVERSAL_2)!=0 )
			return "d6-universal-2";
		else if( (mode & Mode.UNIVERSAL_3)!=0 )
			return "d6-universal-3";
		else if( (mode & Mode.GERALT_1)!=0 )
			return "d6-geralt-1";
		else if( (mode & Mode.GERALT_2)!=0 )
			return "d6-geralt-2";
		else if( (mode & Mode.GERALT_3)!=0 )
			return "d6-geralt-3";
		else if( (mode & Mode.YARPEN)!=0 )
			return "d6-yarpen-1";
		else if( (mode & Mode.TRIS)!=0 )
			return "d6-tris-1";
		else if( (mode & Mode.DANDELION)!=0 )
			return "d6-dandelion-1";

		return null;
	}

	public bool isRolling = false;
	private void Roll( Vector3 spawnPoint, Vector3 move, float magnitude )
	{
		// Cancels a pending ORDER auto roll, so a manual throw during the wait does not cause a
		// second throw.
		CancelInvoke("AutoRoll");
		isRolling=true;
		if (onRoll != null)
			onRoll();

		Dice dice = GetComponent<Dice>();
		// The Dice component stays disabled while old dice are cleared and new ones spawned, and
		// is re-enabled before polling starts.
		dice.enabled = false;
		Dice.Clear();
		// Spawns one 1d6 for each set bit, all from the same point with the same force, so UGERALT
		// throws six dice.
		if( ( mode & Mode.UNIVERSAL_1 ) != 0 )
			Dice.Roll( "1d6", "d6-universal-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.UNIVERSAL_2 ) != 0 )
			Dice.Roll( "1d6", "d6-universal-2", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.UNIVERSAL_3 ) != 0 )
			Dice.Roll( "1d6", "d6-universal-3", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.GERALT_1 ) != 0 )
			Dice.Roll( "1d6", "d6-geralt-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.GERALT_2 ) != 0 )
			Dice.Roll( "1d6", "d6-geralt-2", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.GERALT_3 ) != 0 )
			Dice.Roll( "1d6", "d6-geralt-3", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.YARPEN ) != 0 )
			Dice.Roll( "1d6", "d6-yarpen-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.TRIS ) != 0 )
			Dice.Roll( "1d6", "d6-tris-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		if( ( mode & Mode.DANDELION ) != 0 )
			Dice.Roll( "1d6", "d6-dandelion-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		// ORDER throws three red dice.
		if( ( mode & Mode.ORDER ) != 0 )
		{
			Dice.Roll( "1d6", "d6-red", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
			Dice.Roll( "1d6", "d6-red", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
			Dice.Roll( "1d6", "d6-red", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		}
		// DEBUG spawns four fixed dice and leaves gestures enabled. Every other mode turns the
		// recognisers off until SetRollDiceMode turns them on again.
		if( ( mode & Mode.DEBUG ) != 0 )
		{
			Dice.Roll( "1d6", "d6-yarpen-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
			Dice.Roll( "1d6", "d6-universal-1", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
			Dice.Roll( "1d6", "d6-universal-2", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
			Dice.Roll( "1d6", "d6-universal-3", spawnPoint, Force( move, magnitude ), diceSpawnPoint.transform );
		}
		else
		{
			GetComponent<FastSwipeRecognizer>().enabled = false;
			GetComponent<ShakeRecognizer>().enabled = false;
			GetComponent<TapRecognizer>().enabled = false;
		}
		dice.enabled = true;
		// First check after 0.5 s so the dice can start moving, then every 0.1 s.
		InvokeRepeating("Rolling",0.5f,0.1f);
	}
	/// <summary>
	/// Drops z, normalises the direction and scales it by magnitude*2 clamped to 20..40. For
	/// example, magnitude 3 gives 6, clamped to 20, and a swipe of 15 gives 30. A zero move
	/// normalises to zero, so the force is zero.
	/// </summary>
	private Vector3 Force( Vector3 move, float magnitude )
	{
		Vector3 force = new Vector3( move.x, move.y, 0.0f );
		return force.normalized * Mathf.Clamp(magnitude*2.0f, 20, 40);
	}
	private void OnShake()
	{
		AutoRoll();
	}
	private void OnSwipe( SwipeGesture gesture )
	{
		Ray ray = diceCamera.ScreenPointToRay( gesture.Position );
		RaycastHit hit;
		Vector3 spawnPoint = Vector3.zero;
		// If the ray hits nothing, the spawn point stays at the origin, including z.
		if( Physics.Raycast( ray, out hit ) )
		{
			spawnPoint = hit.point;
			spawnPoint.z = diceSpawnPoint.transform.position.z;
			spawnPoint.x = Mathf.Clamp( spawnPoint.x, minSpawnPint.x, maxSpawnPint.x );
			spawnPoint.y = Mathf.Clamp( spawnPoint.y, minSpawnPint.y, maxSpawnPint.y );
			// The swipe direction overrides the clamped point, placing the start on the opposite
			// edge. A left swipe starts at x = maxSpawnPint.x (23), and a diagonal sets both x and
			// y.
			if( (gesture.Direction & ( FingerGestures.SwipeDirection.Left | FingerGestures.SwipeDirection.LowerLeftDiagonal | FingerGestures.SwipeDirection.UpperLeftDiagonal)) != 0 )
				spawnPoint.x = maxSpawnPint.x;
			if( (gesture.Direction & ( FingerGestures.SwipeDirection.Right | FingerGestures.SwipeDirection.LowerRightDiagonal | FingerGestures.SwipeDirection.UpperRightDiagonal)) != 0 )
				spawnPoint.x = minSpawnPint.x;
			if( (gesture.Direction & ( FingerGestures.SwipeDirection.Up | FingerGestures.SwipeDirection.UpperLeftDiagonal | FingerGestures.SwipeDirection.UpperRightDiagonal)) != 0 )
				spawnPoint.y = minSpawnPint.y;
			if( (gesture.Direction & ( FingerGestures.SwipeDirection.Down | FingerGestures.SwipeDirection.LowerRightDiagonal | FingerGestures.SwipeDirection.LowerLeftDiagonal)) != 0 )
				spawnPoint.y = maxSpawnPint.y;
		}
		Roll( spawnPoint, gesture.Move, gesture.Move.magnitude );
	}
	private void OnTap( TapGesture gesture )
	{
		// The tap only clears the lock and cancels the timed unlock.
		if( tapLock )
		{
			CancelInvoke("UnlockTap");
			tapLock=false;
			return;
		}
		Ray ray = diceCamera.ScreenPointToRay( gesture.Position );
		RaycastHit hit;
		Vector3 spawnPoint = Vector3.zero;
		if( Physics.Raycast( ray, out hit ) )
		{
			spawnPoint = hit.point;
			spawnPoint.z = diceSpawnPoint.transform.position.z;
			spawnPoint.x = Mathf.Clamp( spawnPoint.x, minSpawnPint.x, maxSpawnPint.x );
			spawnPoint.y = Mathf.Clamp( spawnPoint.y, minSpawnPint.y, maxSpawnPint.y );
		}
		// Same random throw as AutoRoll. After a missed raycast x is 0, and Mathf.Sign(0) is 1, so
		// the push goes toward negative x.
		Vector3 move = new Vector3( (1.0f + Random.value*2.0f) * Mathf.Sign(spawnPoint.x) *-1.0f, 0.0f, 0.0f );
		float magnitude = 1+ Random.value*2.0f;
		Roll( spawnPoint, move, magnitude );
	}
	
	private void Rolling()
	{
		// Once the dice stop, polling ends and the result is read 0.5 s later.
		if( !Dice.rolling )
		{
				CancelInvoke("Rolling");
			Invoke("fireDiceResult", 0.5f);
		}
	}

	private void fireDiceResult()
	{
		// If the dice moved again during that delay, polling resumes instead of reporting.
		if (Dice.rolling)
		{
			InvokeRepeating("Rolling",0.5f,0.1f);
			return;
		}
		isRolling=false;
		// Any mode with the ORDER bit reports a single int from Dice.Value instead of a side set.
		if( ( mode & Mode.ORDER ) != 0 )
		{
			if(onDiceOrderResult!=null)
				onDiceOrderResult( Dice.Value( string.Empty ) );
		}
		else
		{
			List<KeyValuePair<string, int>> valueList = Dice.ValueList( string.Empty );
			DiceSidesSet ret = new DiceSidesSet();
			// Each die key is mapped through DiceRollConverter. If any lookup or conversion
			// throws, polling restarts and no partial set is reported.
			try
			{
				foreach (KeyValuePair<string, int> item in valueList)
				{
					DiceToSide diceConverter = DiceRollConverter.Get.dices[item.Key];
					GenericDiceSide side = diceConverter(item.Value);
					ret.diceSet.Add(side);
				}
			}catch (System.Exception)
			{
				InvokeRepeating("Rolling",0.5f,0.1f);
				return;
			}

			// After a switch to IDLE the listeners were cleared, so the result is dropped.
			if (onDiceResult != null)
			{
				onDiceResult(ret);
			}
		}
	}
}
