/*
 * Drives the trigger components directly, outside any scene: EngineHost raises 2D trigger messages
 * between bare GameObjects, and the tests check what subscribers, the stay flag and a floater's
 * rigidbody make of them. Each test resets the engine first, since its state is the process's.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TriggerTest {
  [Fact]
  public void triggerMessagesReachSubscribersAndStayLastsUntilTheLastOneLeaves() {
    EngineHost.reset();
    var car = new GameObject("car");
    car.AddComponent<Collider2D>().isTrigger = true;
    var entered = new List<Collider2D>();
    var exited = new List<Collider2D>();
    car.AddComponent<TriggerEnter2D>().triggerEnter.subscribe(entered.Add);
    car.AddComponent<TriggerExit2D>().triggerExit.subscribe(exited.Add);
    var stay = car.AddComponent<Trigger2DStay>();
    var water = new GameObject("water");
    var mud = new GameObject("mud");
    Collider2D waterCollider = water.AddComponent<Collider2D>(), mudCollider = mud.AddComponent<Collider2D>();

    Assert.False(stay.triggerActive);
    // Enter and exit are raised by hand and reach the car's components at once, so the lists can
    // be checked right after each call, with no frame run.
    EngineHost.triggerEnter(car, water);
    EngineHost.triggerEnter(car, mud);
    Assert.Equal(new[] { waterCollider, mudCollider }, entered);
    Assert.True(stay.triggerActive);
    EngineHost.triggerExit(car, water);
    // Mud is still inside after the water leaves, so the stay flag holds; it drops only once the
    // count of colliders inside reaches zero.
    Assert.True(stay.triggerActive);
    EngineHost.triggerExit(car, mud);
    Assert.False(stay.triggerActive);
    Assert.Equal(new[] { waterCollider, mudCollider }, exited);
  }

  [Fact]
  public void aFloaterTellsWaterFromMudAndIsPushedUpOnlyWhileInside() {
    EngineHost.reset();
    var part = new GameObject("wheel");
    var body = part.AddComponent<Rigidbody2D>();
    var splashes = new List<int>();
    part.AddComponent<WaterFloatSimple>().splash.subscribe(splashes.Add);
    // Water is told by layer 4 and mud by the "mud" tag, and the ground has neither, so entering
    // the ground adds no splash and the list is expected to read 1 for water, then 2 for mud.
    GameObject water = new GameObject("water") { layer = 4 }, mud = new GameObject("mud") { tag = "mud" }, ground = new GameObject("ground");
    foreach (var go in new[] { water, mud, ground }) go.AddComponent<Collider2D>();

    EngineHost.triggerEnter(part, ground);
    EngineHost.triggerEnter(part, water);
    EngineHost.triggerEnter(part, mud);
    Assert.Equal(new[] { 1, 2 }, splashes);
    // 0.02 s equals the default Time.fixedDeltaTime, so the frame is one fixed step long.
    EngineHost.frame(0.02f);
    Assert.True(body.velocity.y > 0);
    foreach (var go in new[] { water, mud }) EngineHost.triggerExit(part, go);
    // The velocity is zeroed so that the next step shows only what the floater adds; with both
    // exits done it should add nothing.
    body.velocity = Vector2.zero;
    EngineHost.frame(0.02f);
    Assert.Equal(0, body.velocity.y);
  }
}
