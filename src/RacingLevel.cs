using UnityEngine;
using GarviRio;
using GarviRio.UI;

/// <summary>
/// The race's Level: loads the level named by "NextLevelName" and builds its track; a name with no
/// level file goes to the level editor's create-level menu instead of the race.
/// </summary>
public class RacingLevel : Level
{
	public InGameHUDController hud;
	public SplineLandscapeEditor landscapeEditor;
	public string musicName;

	public new static RacingLevel Instance
	{
		get
		{
			return Level._instance as RacingLevel;
		}
	}

	private string currentLevelName;
	private LevelDefinition<SplineLandscape> levelDefinition;
	private LevelGenerator levelGenerator;
	private float raceTime;

	protected override void Start()
	{
		base.Start();

		this.levelCompleted = false;

		this.currentLevelName = GameDatabase.Instance.GetValue<string>("NextLevelName");
		this.levelDefinition = LevelDefinition<SplineLandscape>.LoadFromResource(this.currentLevelName);

		this.levelGenerator = new LevelGenerator();
		this.landscapeEditor.LevelGenerator = this.levelGenerator;

		if (this.levelDefinition != null)
		{
			this.landscapeEditor.targetLandscape = this.levelDefinition.level;
			this.levelGenerator.GenerateLandscapeItems(this.levelDefinition.level);
		}
		else
		{
			// The editor builds the new level into this landscape
			this.landscapeEditor.targetLandscape = new SplineLandscape();
		}
	}

	public void TestRaceFinished()
	{
		this.levelCompleted = true;
		this.ChangeState("Finished");
	}

	// -- GAME STATES --

	public override void OnInitialiseStateUpdate(float deltaTime)
	{
		// A level name with no level file is a new level, made in the editor first
		if (this.levelDefinition == null)
		{
			this.ChangeState("CreateLevel");
			return;
		}

		base.OnInitialiseStateUpdate(deltaTime);
	}

	public override void OnPreGameStateEnter()
	{
		base.OnPreGameStateEnter();

		this.raceTime = 0f;

		SoundManager.Instance.PlayMusic(this.musicName);

		this.hud.HideAllPrompts();
		if (this.levelDefinition != null)
		{
			this.hud.ShowPrompt("LevelIntro", this.levelDefinition.name + "!");
		}
	}

	public override void OnPreGameStateExit()
	{
		this.hud.HidePrompt("LevelIntro");
		base.OnPreGameStateExit();
	}

	public override void OnPlayingStateUpdate(float deltaTime)
	{
		this.raceTime += deltaTime;
		base.OnPlayingStateUpdate(deltaTime);
	}

	public override void OnPlayingStateExit()
	{
		this.hud.HideAllPrompts();
		base.OnPlayingStateExit();
	}

	public override void OnEditingStateEnter()
	{
		this.landscapeEditor.StartNodeEditing();
		base.OnEditingStateEnter();
	}

	public override void OnEditingStateExit()
	{
		this.landscapeEditor.EndEditing();
		this.landscapeEditor.RequestHide();
		base.OnEditingStateExit();
	}

	public override void OnCreateLevelStateEnter()
	{
		this.landscapeEditor.StartCreateLevel();
		base.OnCreateLevelStateEnter();
	}

	public override void OnPostLevelStateEnter()
	{
		SoundManager.Instance.StopMusic();

		GameDatabase database = GameDatabase.Instance;

		if (this.levelCompleted)
		{
			int levelCost = (this.levelDefinition != null) ? this.levelDefinition.cost : 0;

			// As the framework's other levels do: a fifth of the cost plus 100, doubled on the
			// first clear, rounded down to a hundred
			this.CompletionBonus = (levelCost / 5) + 100;
			if (database.SetValueIfKeyUnique(this.currentLevelName + "_Cleared", true))
			{
				this.CompletionBonus *= 2;
			}
			this.CompletionBonus = (this.CompletionBonus / 100) * 100;

			string bestTimeKey = this.currentLevelName + "_BestTime";
			float bestTime;
			if (!database.TryGetValue<float>(bestTimeKey, out bestTime) || this.raceTime < bestTime)
			{
				database.SetValue(bestTimeKey, this.raceTime);
			}

			CoinsManager.AddCoins(this.CompletionBonus);
		}
		else
		{
			this.CompletionBonus = 0;
		}

		database.Save();

		this.ShowGameOver();
		base.OnPostLevelStateEnter();
	}

	public override void OnPostLevelStateExit()
	{
		this.HideGameOver();
		base.OnPostLevelStateExit();
	}
}
