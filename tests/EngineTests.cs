using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void SceneTextRunsAwakeStartUpdateAndCoroutines()
	{
		Unity.Start();
		var roots = Unity.Spawn(@"
Counter : FpsCounter
  targetFrameRate = 25
  vSync = Disable
Menu : ChooseModel
");
		// Awake: the frame-rate settings apply before the first frame.
		Assert.Equal(25, Application.targetFrameRate);
		Assert.Equal(0, QualitySettings.vSyncCount);

		var menu = roots[1].GetComponent<ChooseModel>();
		menu.DelayedShow(true, 0.5f);
		Engine.Run(0.4f);
		Assert.False(menu.isShown);
		Engine.Run(0.2f);
		Assert.True(menu.isShown);
		// Start's coroutine has waited its two frames and listed the models under the root.
		Assert.NotNull(Unity.Field<object>(menu, "Models"));

		// Update: the counter averages the per-frame rates of 1/30 s frames.
		Engine.Run(1f);
		Assert.Equal(30f, roots[0].GetComponent<FpsCounter>().fps, 1);
	}
}
