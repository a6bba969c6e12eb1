/*
 * A player character that keeps itself in CharacterManager's x-sorted list and finds its nearest
 * active neighbours on either side. showOverlay doubles as the gender flag that voice reads. The
 * "male" and "female" animation events set that flag, and LateUpdate uses it to toggle the pin
 * renderer.
 */
using UnityEngine;

public class Character : InteractiveObject
{
	public GameObject text;

	public Transform textPosition;

	public bool showOverlay = true;

	private ObjectFSM _fsm;

	public bool isFemale
	{
		get
		{
			return !showOverlay;
		}
		set
		{
			showOverlay = !value;
		}
	}

	public string voice => isFemale ? TextToSpeech.femaleVoice : TextToSpeech.maleVoice;

	public Character nextPlayerOnRight
	{
		get
		{
			// Walks up the sorted list, skipping inactive characters, and returns null past the
			// end. A character missing from the list gets index -1 and starts at the first entry.
			int num = CharacterManager.instance.players.IndexOf(this);
			do
			{
				num++;
			}
			while (num <= CharacterManager.instance.players.Count - 1 && !CharacterManager.instance.players[num].gameObject.activeInHierarchy);
			if (num >= CharacterManager.instance.players.Count)
			{
				return null;
			}
			return CharacterManager.instance.players[num];
		}
	}

	public Character nextPlayerOnLeft
	{
		get
		{
			// The same walk toward smaller x, returning null once it passes the first entry.
			int num = CharacterManager.instance.players.IndexOf(this);
			do
			{
				num--;
			}
			while (num >= 0 && !CharacterManager.instance.players[num].gameObject.activeInHierarchy);
			if (num < 0)
			{
				return null;
			}
			return CharacterManager.instance.players[num];
		}
	}

	public bool FindPlayerInDir(Character target, Direction dir)
	{
		// Each step moves strictly further along the list, so the loop always ends.
		for (Character character = NextPlayerInDir(dir); (bool)character; character = character.NextPlayerInDir(dir))
		{
			if (character == target)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks the side opposite lookDir.
	/// </summary>
	public Character nextPlayerOnBack => lookDir == Direction.Left ? nextPlayerOnRight : nextPlayerOnLeft;

	public Character nextPlayerInViewDir => lookDir == Direction.Right ? nextPlayerOnRight : nextPlayerOnLeft;

	public Character NextPlayerInDir(Direction dir)
	{
		// Any direction other than Right counts as left.
		if (dir != Direction.Right)
		{
			return nextPlayerOnLeft;
		}
		return nextPlayerOnRight;
	}

	public ObjectFSM fsm
	{
		get
		{
			if (_fsm == null)
			{
				_fsm = GetComponent<ObjectFSM>();
			}
			return _fsm;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void Start()
	{
		// Sorted at once so neighbour queries are right before the next frame tick re-sorts the
		// list.
		CharacterManager.instance.players.Add(this);
		CharacterManager.instance.SortPlayers();
		base.Start();
	}

	protected override void LateUpdate()
	{
		animationRenderer.pinRenderer.enabled = showOverlay;
		base.LateUpdate();
	}

	protected override void OnDestroy()
	{
		CharacterManager.instance.players.Remove(this);
		base.OnDestroy();
	}

	protected override void OnAnimationEvent(string eventName)
	{
		if (eventName == "male")
		{
			isFemale = false;
		}
		if (eventName == "female")
		{
			isFemale = true;
		}
		base.OnAnimationEvent(eventName);
	}
}
