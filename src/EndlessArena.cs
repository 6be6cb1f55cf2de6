using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kanga.Utils;
using Core;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using SpillzServerObjects;



//Main arena for the endless mode
public class EndlessArena : Arena {

	//The minimum height of the block stack
	private const float MIN_STACK_HEIGHT = 1000.0f;
	//The height of a cup from the top of its current block
	private const float CUP_SPAWN_HEIGHT = 300.0f;
	//Time from cup reaching the bottom block and when sharks are allowed to start eating
	private const float ENDLESS_KILL_BALL_WAIT_TIME = 5.0f;
	//The distance between the spouts and the top of the cup on deploy
	private const float SPOUT_OFFSET = 3.0f;
	//The metres below y = 0 that the shapes will disappear
	private const float DESCENT_KILL_SHAPES_OFFSET = 2.0f;
	//Sound played when more balls spawn during endless mode
	private const string SPOUT_BALLS_SFX = "extraBalls";
	//Key to how many times this player has seen a spount pre this user
	private const string SEEN_SPOUT_COUNT_KEY = "seen_spout_count";

	//Prefab of the blocks to spawn in
	[SerializeField]
	private EndlessBlock[] m_blocks;
	//The left spout
	[SerializeField]
	private EndlessSpout m_leftSpout;
	//The right spout
	[SerializeField]
	private EndlessSpout m_rightSpout;
	//FTUE hand prefab
	[SerializeField]
	private GameObject m_prefabFtueHand;
	//Central container used to hold the spout
	[SerializeField]
	private EndlessCentralSpout m_endlessCentralSpout;
	// invisible walls to stop balls falling out of the level
	[SerializeField] private GameObject[] m_walls;

	//List of the blocks currently in the cup
	private List<EndlessBlock> m_blocksInPlay = new List<EndlessBlock>();
	//Heigh of the cup block stack
	private float m_stackHeight;
	//Distance perviously travleled by the camera
	private float m_distance;
	//Starting point of the camera
	private float m_startY;
	//Height of the spouts when deploying on video
	private float m_spoutsY;
	//Balls to spawn when the user presses the deploy button
	private int m_ballsToSpawn = 5;
	//Balls to spawn when the user watches a video
	private int m_ballsToSpawnVideo = 10;
	//Number of times the player has seen the spout FTUE
	private int m_numTimesSeenSpount;
	//Number of balls that have been claimed
	private int m_ballsClaimed;
	//Number of balls claimed from watching a video
	private int m_ballsFromAds;
	//Number of free balls collected from no ads bundle or offer
	private int m_freeBallsFromNoAds;
	//FTUE hand
	protected FtueHand m_ftueHand;
	//Is button presses allowed, used to control the button when the user gets a multitouch
	private bool m_allowButtonPress = true;
	//Bottom most block
	private EndlessBlock m_bottomBlock;
	//Game Settings
	private SpillzGameSettings m_gameSettings;
	//Blocks sorted dependent on their difficulty level
	private readonly Dictionary<int, List<EndlessBlock>> m_sortedBlocks = new Dictionary<int, List<EndlessBlock>>();
	
	protected override void Awake() {
		base.Awake();
		//Sort blocks by diffiulty
		for (int i = 0; i < m_blocks.Length; i++) {
			int difficulty = m_blocks[i].GetDifficulty();
			if (!m_sortedBlocks.ContainsKey(difficulty)) {
				m_sortedBlocks[difficulty] = new List<EndlessBlock>();
			}
			m_sortedBlocks[difficulty].Add(m_blocks[i]);
		}

		// Settings are loaded here, before the event subscription, so that Configure and
		// GenerateBlock have m_gameSettings even if no update event ever fires.
		HandleRecievedGameSettings();
		m_numTimesSeenSpount = PlayerPrefs.GetInt(SEEN_SPOUT_COUNT_KEY, 0);

		KangaEvents.GameSettingsUpdated += HandleRecievedGameSettings;
		GameplayEvents.SetInteraction += HandleInteraction;
	}

	protected override void OnDestroy() {
		KangaEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
		GameplayEvents.SetInteraction -= HandleInteraction;
	}

	private void HandleRecievedGameSettings() {
		m_gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
		SpillzGameSettings.EndlessSettings.MilestoneDifficulty[] difficulties;
		difficulties = m_gameSettings.endlessSettings.difficulties;
		// Sorts the settings' difficulties array in place, highest milestone first. GenerateBlock
		// takes the first milestone the distance has reached, so this order makes it pick the
		// highest one reached. Example: milestones 0, 50 and 200 become 200, 50, 0, and a distance
		// of 120 selects 50.
		System.Array.Sort(difficulties, (x, y) => x.milestone < y.milestone? 1: -1);
	}

	void HandleInteraction(bool allowInteraction) {
		m_allowButtonPress = allowInteraction;
	}

	//Builds the initial block stack and places the cup on top of it
	public override void Configure(Cup cup, Level level) {
		base.Configure(cup, level);

		ConfigureFTUEHands();
		//While the block container hight is less than the mind required, we keep filling the placed in the arena with new blocks
		while(m_stackHeight < MIN_STACK_HEIGHT) {
			EndlessBlock block = GenerateBlock();
			block.transform.localPosition = new Vector3(0, m_stackHeight, 0);
			m_stackHeight += block.GetHeight();
			m_blocksInPlay.Add(block);
		}
		//Set the first added block as the bottom
		m_bottomBlock = m_blocksInPlay[0];

		//Cup spawns on top of the stack by the defined hight constant
		m_cup.transform.localPosition = new Vector3(0, m_stackHeight + CUP_SPAWN_HEIGHT, 0);
		// World y of the cup at the start. GetDistance measures how far the camera has fallen from
		// here.
		m_startY = m_cup.transform.position.y;
		//Turn the spouts off
		m_leftSpout.gameObject.SetActive(false);
		m_rightSpout.gameObject.SetActive(false);
		//Set camera to the cup's Y position
		Vector3 cameraPosition = Camera.main.transform.position;
		cameraPosition.y = m_cup.transform.position.y;
		Camera.main.transform.position = cameraPosition;
		//Set the ball refill values
		m_ballsToSpawn = m_gameSettings.gamePlaySettings.spoutsFreeBalls;
		m_ballsToSpawnVideo = m_gameSettings.gamePlaySettings.spoutsFreeBallsVideo;

		//Toggle the endless mode walls
		for(int i = 0; i < m_walls.Length; ++i) {
			m_walls[i].SetActive(m_gameSettings.endlessSettings.enableWalls);
		}
	}
	//Call this method when we need to grab how many balls were while in a run (Used when completed the run, or claiming spool)
	public int GetBallsClaimed() {
		return m_ballsClaimed;
	}
	public int GetBallsFromAds() {
		return m_ballsFromAds;
	}

	public int GetFreeBallsFromNoAds() {
		return m_freeBallsFromNoAds;
	}


	//Spawn a FTUE hand clone in the aran and disabled it until it is needed
	private void ConfigureFTUEHands() {
		GameObject newHand = Instantiate(m_prefabFtueHand);
		newHand.transform.SetParent(transform, false);
		m_ftueHand = newHand.GetComponent<FtueHand>();
		//Disable our Clone
		m_ftueHand.gameObject.SetActive(false);
	}

	protected override void Start() {
		base.Start();
	}

	//Distance that the camera has moved from thre stating position
	public float GetDistance(){
		// Grows positive as the camera moves down.
		return m_startY - Camera.main.transform.position.y;
	}

	public void OpenSpouts() {
		//Show ball spouts
		if(!m_leftSpout.IsSpawningBalls() && !m_rightSpout.IsSpawningBalls()) {
			// Fixed at open time. Update pins both spouts to this height every frame, so they do
			// not follow the falling cup.
			m_spoutsY = m_cup.transform.position.y + SPOUT_OFFSET;
			m_leftSpout.gameObject.SetActive(true);
			m_rightSpout.gameObject.SetActive(true);
			m_leftSpout.PlayOpenAnim();
			m_rightSpout.PlayOpenAnim();
			m_leftSpout.ShowDeployButton();
			m_rightSpout.ShowDeployButton();

			//FTUE do the unlock flow.
			SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
			// The hand shows only for the first numTimesToShowSpoutFTUE openings. The counter
			// below rises and is saved on every opening.
			if(m_numTimesSeenSpount < gameSettings.numTimesToShowSpoutFTUE) {					
				m_ftueHand.gameObject.SetActive(true);
				m_ftueHand.PlaySpoutAnim();
			}

			//Persist that we have seen the spout
			m_numTimesSeenSpount++;
			PlayerPrefs.SetInt(SEEN_SPOUT_COUNT_KEY, m_numTimesSeenSpount);		
		}
	}

	//Spawn free balls on the initial button push
	public void SpoutBalls(EndlessSpout spout) {
		// m_allowButtonPress is false while interaction is disabled, which drops extra multitouch
		// presses.
		if(!spout.IsSpawningBalls() && m_allowButtonPress) {
			//Disabled FTUE hand as we have interacted with the UI
			m_ftueHand.gameObject.SetActive(false);

			MonoSingleton<AudioManager>.Instance.PlayOneShot(SPOUT_BALLS_SFX);
			// Both spouts lose their buttons, so only one spout pays out per opening.
			m_leftSpout.TurnOffButtons();
			m_rightSpout.TurnOffButtons();
			spout.SpoutBalls(m_ballsToSpawn, cup.GetComponentInChildren<BallSpawner>(),OnBallsSpawned);
			Dispatcher.SendEvent("refill");
			m_ballsClaimed += m_ballsToSpawn;
		}
	}
	
	// Desired balls to be spawned from the video boost.
	public void SpoutBallsVideo(EndlessSpout spout) {
		//Disallow for no internet
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			GameplayEvents.SendShowNoConnection(true);
			return;
		}
		if(!m_allowButtonPress) {
			return;
		}
		m_leftSpout.TurnOffButtons();
		m_rightSpout.TurnOffButtons();
		//Give the balls without a video if the player is entitled to them
		if(GameSettingsUtils.ShouldGiveFreeSpout()){
			MonoSingleton<AudioManager>.Instance.PlayOneShot(SPOUT_BALLS_SFX);
			spout.SpoutBalls(m_ballsToSpawnVideo, cup.GetComponentInChildren<BallSpawner>(), OnVideoBallsSpawned);
			
			// Keep track of how many balls given for free for no ads bundle	
			m_freeBallsFromNoAds += m_ballsToSpawnVideo;
			m_ballsClaimed += m_ballsToSpawnVideo;
			
			return;
		}
		//Request to show an advert
		MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) => {
			//Spawn the balls once the video has finished
			if(result == AdsManager.VideoResult.Finished) {
				// The ad callback can arrive after this spout has already started spawning. In
				// that case no balls are given, but the continue event is still sent.
				if(!spout.IsSpawningBalls()) {
					MonoSingleton<AudioManager>.Instance.PlayOneShot(SPOUT_BALLS_SFX);
					spout.SpoutBalls(m_ballsToSpawnVideo, cup.GetComponentInChildren<BallSpawner>(),OnVideoBallsSpawned);
					m_ballsFromAds += m_ballsToSpawnVideo;
					m_ballsClaimed += m_ballsToSpawnVideo;
				}
				Dispatcher.SendEvent("ad_video_continue");
			}
		}, "ExtraBalls");
	}
	//Called when the boost balls are spawnned
	public void OnVideoBallsSpawned() {
		m_leftSpout.TurnOffButtons();
		m_rightSpout.TurnOffButtons();
		Dispatcher.SendEvent("refill_video");
	}
	//Called when free balls are spawned
	public void OnBallsSpawned() {
		//Only show the video button when an ad can be shown
		if(MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("EndlessArena")) {
			// The video button always shows when an ad can be shown. Its icon is hidden when the
			// balls would be given free.
			m_leftSpout.ShowVideoButton(!GameSettingsUtils.ShouldGiveFreeSpout());
			m_rightSpout.ShowVideoButton(!GameSettingsUtils.ShouldGiveFreeSpout());
		}
	}

	public void RemoveBlock(EndlessBlock block){
		m_blocksInPlay.Remove(block);
	}

	//Coroutine to animate the removal of all blocks in the arena using a event queue
	public IEnumerator DestroyActiveBlocks(bool isEndless) {

		CameraTracker cameraTracker = MonoSingleton<LevelManager>.Instance.GetCameraTracker();
		// On-screen tracking stays off until OnSpawnFinished turns it back on,
		// ENDLESS_KILL_BALL_WAIT_TIME seconds after the new balls spawn.
		cameraTracker.SetOnScreenEnabled(false);
		//The Y position of the bottom most block
		Vector3 bottomBlockPos = m_bottomBlock.transform.position;
		Vector3 localBottomBlockPos = m_bottomBlock.transform.localPosition;

		//Freeze the cup and hide it
		Rigidbody2D cupBody = m_cup.GetComponent<Rigidbody2D>();
		cupBody.isKinematic = true;
		m_cup.gameObject.SetActive(false);

		//Remove the balls
		Ball [] balls = m_ballSpawnPoint.GetComponentsInChildren<Ball>();
		for (int i = 0; i < balls.Length; i++) {
			Destroy(balls[i].gameObject);
		}

		//Pop the shapes of each block in turn, from the last added block down
		for (int i = m_blocksInPlay.Count - 1; i >= 0; i--) {
			yield return m_blocksInPlay[i].PopAllBlocks();
		}

		//Loop and remove the blocks, as they might still be in the arena due to not finishing their animations before we might have forcibly removed them
		for(int i = 0; i < m_blocksInPlay.Count; i++) {
			// Unity reports destroyed objects as null, so blocks that already removed themselves
			// are skipped.
			if(m_blocksInPlay[i] != null && m_blocksInPlay[i].gameObject != null) {
				Destroy(m_blocksInPlay[i].gameObject);
			}
		}
		m_blocksInPlay.Clear();

		//Generate new blocks and move them to the start position
		float height = 0;
		EndlessBlock lastBlock = null;
		// Stacks blocks from the old bottom until the stack reaches the hidden cup's height. At
		// least one block must be generated, because m_blocksInPlay[0] and lastBlock are used
		// below.
		while (m_cup.transform.position.y > bottomBlockPos.y + height) {
			EndlessBlock block = GenerateBlock();
			block.transform.localPosition = localBottomBlockPos + new Vector3(0, height, 0);
			height += block.GetHeight();
			m_blocksInPlay.Add(block);
			lastBlock = block;
		}
		m_bottomBlock = m_blocksInPlay[0];
		Destroy(m_cup.gameObject);
		//Respawn the cup and spawn balls into it.
		m_cup = Instantiate(MonoSingleton<LevelManager>.Instance.GetCurrentCup(), m_levelContainer, false);
		BallSpawner[] ballSpawners = m_cup.GetComponentsInChildren<BallSpawner>();
		for (int i = 0; i < ballSpawners.Length; i++) {
			ballSpawners[i].SetNumBalls(m_gameSettings.gamePlaySettings.ballsInCupAfterContinue);
			// Calling OnSpawnFinished only creates the coroutine; the spawner decides when it
			// runs.
			ballSpawners[i].SetBallSpawnCallBack(OnSpawnFinished());
			ballSpawners[i].Configure(m_ballSpawnPoint);
		}
		// The new cup sits CUP_SPAWN_HEIGHT above the top of the rebuilt stack.
		m_cup.transform.localPosition = new Vector3(0, lastBlock.transform.localPosition.y + lastBlock.GetHeight() + CUP_SPAWN_HEIGHT, 0);

		cameraTracker.SnapToCup();
	}

	//Coroutine to re-enable the camera after the delay is finished
	public IEnumerator OnSpawnFinished() {
		yield return new WaitForSeconds(ENDLESS_KILL_BALL_WAIT_TIME);
		CameraTracker cameraTracker = MonoSingleton<LevelManager>.Instance.GetCameraTracker();
		cameraTracker.SetOnScreenEnabled(true);
	}

	protected override void Update() {
		//If the cup drops below the stack height we move the arena down and create a new block
		if(m_cup.transform.localPosition.y < m_stackHeight) {
			EndlessBlock block = GenerateBlock();
			m_distance += block.GetHeight();
			transform.localPosition -= new Vector3(0, block.GetHeight(), 0);
			m_levelContainer.localPosition += new Vector3(0, block.GetHeight(), 0);
			block.transform.localPosition -= new Vector3(0, m_distance, 0);
			m_stackHeight -= block.GetHeight();
			m_bottomBlock = block;
			m_blocksInPlay.Add(block);
		}

		//Keep the spouts at their deploy height
		Vector3 leftSpoutPosition = m_leftSpout.transform.position;
		Vector3 rightSpoutPosition = m_rightSpout.transform.position;
		leftSpoutPosition.y = m_spoutsY;
		rightSpoutPosition.y = m_spoutsY;
		// The FTUE hand follows the left spout.
		m_leftSpout.transform.position = m_ftueHand.transform.position = leftSpoutPosition;
		m_rightSpout.transform.position = rightSpoutPosition;
	}

	//Generate a new block from using the available blocks
	private EndlessBlock GenerateBlock() {
		//Default block difficulty
		int difficulty = 0;
		float distance = GetDistance();
		for(int i = 0; i < m_gameSettings.endlessSettings.difficulties.Length; i++) {
			if(distance >= m_gameSettings.endlessSettings.difficulties[i].milestone) {
				float seed = Random.value;
				float summedProbs = 0;
				for(int j = 0; j < m_gameSettings.endlessSettings.difficulties[i].probabilities.Length; j++) {
					summedProbs += m_gameSettings.endlessSettings.difficulties[i].probabilities[j];
				}
				float summedNorm = 0;
				for(int j = 0; j < m_gameSettings.endlessSettings.difficulties[i].probabilities.Length; j++) {
					// Picks an index from the cumulative normalised probabilities. Example: [1, 3]
					// gives 0.25 and 1.0, so a seed of 0.3 picks index 1. That index is then used
					// as the difficulty key.
					summedNorm += m_gameSettings.endlessSettings.difficulties[i].probabilities[j] / summedProbs;
					if(seed <= summedNorm) {
						difficulty = j;
						break;
					}
				}
				break;
			}
		}
		EndlessBlock[] blocks = m_blocks;
		// Falls back to every block when no block has the chosen difficulty.
		if(m_sortedBlocks.ContainsKey(difficulty)) {
			blocks = m_sortedBlocks[difficulty].ToArray();
		}
		EndlessBlock block = Instantiate(blocks[Random.Range(0, blocks.Length)], m_levelContainer, false);
		block.SetEndlessArena(this);
		return block;
	}

	//Initialises the second/queued activity of removing the shapes until they reach a certain depth below the cup
	public void KillTheShapesDownToADepth(float depth, float speed) {
		StartCoroutine(KillTheShapesGradually(depth, speed));
	}
	//Animates the removal of the game objects currently active as the camera changes in y pos, and the relative "in arena" position of all elements stays the same
	//ensures nothing is removed when it is not visible
	private IEnumerator KillTheShapesGradually(float numMetres, float metresPerSecond) {
		Ball[] balls = m_levelContainer.GetComponentsInChildren<Ball>();
		SetActiveCupAndBalls(balls, false);
		//numMetres is the number of metres below the cup at which we want to stop popping shapes, DESCENT_KILL_SHAPES_OFFSET is just to 
		//make a little bit of space around the cup.
		float cutOffPoint = -DESCENT_KILL_SHAPES_OFFSET;
		numMetres += DESCENT_KILL_SHAPES_OFFSET;
		do {
			yield return null;
			// Unscaled time keeps the sweep moving while the time scale is paused. The cup and
			// balls descend with the cut-off.
			float dPos = -(metresPerSecond * Time.unscaledDeltaTime);
			cutOffPoint += dPos;
			MoveCupAndBalls(balls, dPos);
			Shape [] shapes = m_levelContainer.GetComponentsInChildren<Shape>();
			foreach(Shape shape in shapes) {
				if(shape != null && shape.gameObject.activeSelf) {
					// Height is measured relative to m_startY. Adding half the shape's height
					// below gives its top edge.
					float height = shape.transform.position.y - m_startY;
					// Shapes must carry a RectTransform, or this cast throws.
					RectTransform rect = (RectTransform) shape.transform;
					Vector3[] corners = new Vector3[4];
					rect.GetWorldCorners(corners);
					// Corners 0 and 2 are bottom-left and top-right, so their y difference is the
					// shape's height.
					float shapeHeight = Mathf.Abs (corners [0].y - corners [2].y);
					height += shapeHeight/2;
					if(height > cutOffPoint) {
						shape.Tapped(false);
					}
				}

			}
		}
		while(cutOffPoint > -numMetres);
		SetActiveCupAndBalls(balls, true);
	}

	private void SetActiveCupAndBalls(Ball[] balls,  bool active){
		foreach(Ball b in balls){
			b.gameObject.SetActive(active);
		}
		cup.gameObject.SetActive(active);
	}

	private void MoveCupAndBalls(Ball [] balls,  float  dY){
		foreach(Ball b in balls){
			Vector3 pos = b.gameObject.transform.position;
			pos.y += dY;
			b.gameObject.transform.position = pos;
		}
		Vector3 cupPos = cup.gameObject.transform.position;
		cupPos.y +=dY;
		cup.gameObject.transform.position = cupPos;
	}

	//Deploys the central spout above the cup with the given number of balls
	public void DeployEndlessSpout(int numBalls){
		(m_centralSpout as EndlessCentralSpout).StartSpout(cup.transform, numBalls);
	}
}
