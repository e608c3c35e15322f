/*
 * Host: does Unity's part for the game (scenes, frames, typed commands). Filled in as the engine stand-in arrives.
 */
using System;

public static class Program {
  public static int Main(string[] args) {
    Console.WriteLine("host: the engine stand-in is not in the build yet");
    return 0;
  }
}
