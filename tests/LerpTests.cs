/*
 * Checks that Lerp<T> and LerpUnclamped<T> each hand out a LerpFunction for a float, Vector2,
 * Vector3 or Color. The clamped one holds t to the range 0 to 1 and the unclamped one
 * extrapolates. A type with no function fails as soon as its generic class is first touched.
 */
using System;
using NUnit.Framework;
using UnityEngine;
using Zalvavia;

namespace Game.Tests
{
    public class LerpTests
    {
        [Test]
        public void LerpClampsAndLerpUnclampedExtrapolatesOverEachSupportedType()
        {
            Assert.AreEqual(15f, Lerp<float>.LerpFunction(10f, 20f, 0.5f));
            // With t = 2 the clamped function stops at the end value, 20. The unclamped one on the
            // next line gives 10 + (20 - 10) * 2 = 30.
            Assert.AreEqual(20f, Lerp<float>.LerpFunction(10f, 20f, 2f));
            Assert.AreEqual(30f, LerpUnclamped<float>.LerpFunction(10f, 20f, 2f));
            Assert.AreEqual(new Vector2(1, 2), Lerp<Vector2>.LerpFunction(Vector2.zero, new Vector2(2, 4), 0.5f));
            Assert.AreEqual(new Vector3(4, 0, 0), LerpUnclamped<Vector3>.LerpFunction(Vector3.zero, new Vector3(2, 0, 0), 2f));
            Assert.AreEqual(Color.white, Lerp<Color>.LerpFunction(Color.black, Color.white, 3f));
        }

        [Test]
        public void AnUnsupportedTypeFailsOnFirstUse()
        {
            // Reading the static member runs the type's static initializer. The
            // NotSupportedException thrown there reaches the caller wrapped in a
            // TypeInitializationException, which is why the next line checks the inner exception.
            var e = Assert.Throws<TypeInitializationException>(() => { var _ = Lerp<int>.LerpFunction; });
            Assert.IsInstanceOf<NotSupportedException>(e.InnerException);
        }
    }
}
