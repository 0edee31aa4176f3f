using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ObveZa.Scene.Main;
using Scene = ObveZa.Scene.Main.SceneManager.Scene;
using Effect = ObveZa.Scene.Main.SceneManager.Effect;

public class SceneManagerTests : EngineTest
{
	private SceneManager.Fade fade => SceneManager.Instance.fade;
	private Scene[] history => SceneManager.Instance.sceneOperation.sceneHistory;

	[Theory]
	[InlineData(Effect.FadeIn)]
	[InlineData(Effect.FadeOut)]
	[InlineData(Effect.FadeInOut)]
	public void SceneChangeFadesSwitchesAndFinishes(Effect effect)
	{
		SceneManager.SceneOperation finished = null;
		float peakBeforeSwitch = 0f;
		SceneManager.SceneChange(Scene.Title, effect, operation => finished = operation, false);

		Assert.True(MainScene.RunUntil(() =>
		{
			Assert.Equal(fade.sprite.alpha, fade.logo.alpha);
			if (Application.loadedLevelName == "Main")
			{
				peakBeforeSwitch = Math.Max(peakBeforeSwitch, fade.sprite.alpha);
			}
			return finished != null && fade.mode != SceneManager.Fade.Mode.OutWait && fade.mode != SceneManager.Fade.Mode.Out;
		}));

		Assert.True(peakBeforeSwitch > 0.9f);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(Scene.Title, finished.scene);
		Assert.Equal(new[] { Scene.Main, Scene.None }, history.Take(2));
		if (effect != Effect.FadeIn)
		{
			Assert.Equal(0f, fade.sprite.alpha);
			Assert.False(fade.parent.activeSelf);
		}
	}

	[Fact]
	public void SceneChangeWithoutEffectWaitsForSceneOpen()
	{
		bool finished = false;
		SceneManager.SceneChange(Scene.Title, Effect.None, operation => finished = true, false);
		for (int frame = 0; frame < 60; frame++)
		{
			Engine.Frame(MainScene.FrameTime);
		}
		Assert.Equal("Main", Application.loadedLevelName);

		SceneManager.SceneOpen();
		Assert.True(MainScene.RunUntil(() => finished));
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.False(fade.parent.activeSelf);
	}

	[Fact]
	public void SceneBackReturnsDropsBothEntriesAndRefusesAtMainOrEmpty()
	{
		Assert.Null(SceneManager.SceneBack(Effect.None, true));

		ChangeTo(Scene.Title);
		ChangeTo(Scene.EndlessMain);
		Assert.NotNull(SceneManager.SceneBack(Effect.None, true));
		Assert.True(MainScene.RunUntil(() => SceneManager.Instance.sceneOperation.isFinish));

		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(new[] { Scene.Main, Scene.None }, history.Take(2));
		Assert.Null(SceneManager.SceneBack(Effect.None, true));
	}

	[Fact]
	public void FadeOutFadesTheOverlayAwayAfterFadeIn()
	{
		bool finished = false;
		SceneManager.SceneChange(Scene.Title, Effect.FadeIn, operation => finished = true, false);
		Assert.True(MainScene.RunUntil(() => finished));
		for (int frame = 0; frame < 60; frame++)
		{
			Engine.Frame(MainScene.FrameTime);
			Assert.True(fade.sprite.alpha > 0.9f);
		}
		Assert.True(fade.parent.activeSelf);

		SceneManager.FadeOut();
		Engine.Frame(MainScene.FrameTime);
		float last = fade.sprite.alpha;
		Assert.True(last > 0.9f);
		Assert.True(MainScene.RunUntil(() =>
		{
			Assert.True(fade.sprite.alpha <= last);
			last = fade.sprite.alpha;
			return fade.mode == SceneManager.Fade.Mode.Init;
		}));
		Assert.Equal(0f, fade.logo.alpha);
		Assert.False(fade.parent.activeSelf);
	}

	[Fact]
	public void SceneChangeStopsTheLeftScenesBgmAndPlaysTheNewOne()
	{
		AudioSource bgm = SoundManager.Instance.audioSource;
		SoundManager.SceneStartBGM(Scene.Main);
		bool finished = false;
		SceneManager.SceneChange(Scene.Title, Effect.None, operation => finished = true, false);
		Assert.False(bgm.isPlaying);

		SceneManager.SceneOpen();
		Assert.True(MainScene.RunUntil(() => finished));
		Assert.True(bgm.isPlaying);
		Assert.Equal("TitleBGM", bgm.clip.name);
	}

	[Fact]
	public void HistoryKeepsThirtySkipsARepeatAndShiftsOnRemove()
	{
		SceneManager.SceneHistoryRegistration(Scene.Title);
		SceneManager.SceneHistoryRegistration(Scene.Title);
		Assert.Equal(new[] { Scene.Title, Scene.None }, history.Take(2));

		for (int i = 0; i < 30; i++)
		{
			SceneManager.SceneHistoryRegistration(i % 2 == 0 ? Scene.EndlessMain : Scene.EndlessRanking);
		}
		Assert.DoesNotContain(Scene.Title, history);
		Assert.Equal(Scene.EndlessRanking, history[0]);
		Assert.Equal(Scene.EndlessMain, history[29]);

		SceneManager.SceneHistoryRemoveFirst();
		Assert.Equal(Scene.EndlessMain, history[0]);
		Assert.Equal(Scene.None, history[29]);
	}
}
