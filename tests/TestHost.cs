/*
 * Frames advances the engine by fixed 0.02 second steps; Field reads a non-public instance field
 * by reflection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static, as Unity's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost {
	public static void Frames(int count) {
		for (int i = 0; i < count; i++)
			Engine.RunFrame(0.02f);
	}

	public static T Field<T>(object target, string name) {
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}
}
