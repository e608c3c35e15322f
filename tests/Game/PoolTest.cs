/*
 * Tests GameObjectPool by itself on a reset engine. A pool gets a name, a function that creates
 * copies, an action applied on release, and an action run on every lend. Counters check that
 * released copies are reused instead of created again, and that parked copies survive scene loads.
 */
using Assets.Code.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class PoolTest {
  [Fact]
  public void aReleasedCopyIsDeactivatedResetParkedAndLentAgain() {
    EngineHost.reset();
    var prefab = EngineHost.prefab("dialog").AddComponent<Text>();
    int created = 0, lent = 0;
    var pool = new GameObjectPool<Text>("Dialog pool", () => { created++; return Object.Instantiate(prefab); }, t => t.text = "", t => lent++);
    var canvas = new GameObject("canvas").transform;
    var a = pool.borrow();
    var b = pool.borrow();
    Assert.NotSame(a, b);
    Assert.True(a.gameObject.activeSelf);
    a.transform.SetParent(canvas, false);
    a.text = "Purchase failed";
    pool.release(a);
    Assert.False(a.gameObject.activeSelf);
    Assert.Equal("", a.text);
    Assert.Equal("Dialog pool", a.transform.parent.name);
    Assert.Same(a, pool.borrow());
    Assert.True(a.gameObject.activeSelf);
    Assert.Equal(2, created);
    // Three borrows, one of them a reused copy, make two creations and three lends.
    Assert.Equal(3, lent);
  }

  [Fact]
  public void disposingGivesTheCopyBackAndParkedCopiesOutliveSceneLoads() {
    EngineHost.reset();
    EngineHost.registerScene("Level", () => { });
    var prefab = EngineHost.prefab("splash");
    int created = 0;
    var pool = new GameObjectPool<GameObject>("Splash pool", () => { created++; return Object.Instantiate(prefab); }, go => { }, go => { });
    var d = pool.BorrowDisposable();
    var go1 = d.value;
    d.Dispose();
    Assert.False(go1.activeSelf);
    EngineHost.loadScene("Level");
    EngineHost.frame(0.1f);
    // Unity's == reports destroyed objects as null, so this shows that the scene load did not
    // destroy the parked copy.
    Assert.True(go1 != null);
    Assert.Same(go1, pool.BorrowDisposable().value);
    Assert.Equal(1, created);
  }
}
