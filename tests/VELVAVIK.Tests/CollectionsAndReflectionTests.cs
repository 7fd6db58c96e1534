/*
 * Tests three framework helpers. WeakHashSet holds items by equality and lets items that have been
 * garbage collected drop out. ILMemberAccessor builds delegates that read and write private fields
 * and properties, call constructors and wrap instance methods. PropertyAccessor reads a property
 * by name and rejects a missing one. The GC tests create their short-lived items inside a separate
 * method, so that nothing in the test's own frame still references them when the collector runs.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using VELVAVIK.Framework.IL;
using VELVAVIK.Framework.List;
using VELVAVIK.Framework.Reflection;
using Xunit;

namespace VELVAVIK.Tests
{
    public class WeakHashSetTests
    {
        [Fact]
        public void Items_AreFoundByEquality()
        {
            var set = new WeakHashSet<string>();
            // new string creates separate instances, so these checks test equality, not reference
            // identity.
            var item = new string('a', 3);

            Assert.True(set.Add(item));
            // Adding an equal item returns false and leaves Count at 1.
            Assert.False(set.Add(new string('a', 3)));
            Assert.True(set.Contains(new string('a', 3)));
            Assert.Equal(1, set.Count);

            // Removing works with yet another equal instance.
            Assert.True(set.Remove(new string('a', 3)));
            Assert.False(set.Contains(item));
            Assert.Equal(0, set.Count);
        }

        [Fact]
        public void SetOperations_CompareByItem()
        {
            var a = new object();
            var b = new object();
            var c = new object();
            // The collection initializer calls Add for each item.
            var set = new WeakHashSet<object> { a, b };

            Assert.True(set.IsSubsetOf(new[] { a, b, c }));
            // a is in the set but b is not in the argument, so the set is not a superset.
            Assert.False(set.IsSupersetOf(new[] { a, c }));

            set.IntersectWith(new[] { b, c });
            // Enumerating the set yields only b.
            Assert.Equal(new[] { b }, set);

            // Keeping a alive rules out that it left the set through collection rather than
            // through IntersectWith.
            GC.KeepAlive(a);
        }

        /// <summary>
        /// Sets of the kept item and of one that is no longer referenced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakHashSet<object>[] SetsWithTemporaryItem(object kept, int count)
        {
            // Marked NoInlining, so no local in the caller can still hold the new objects after
            // this method returns.
            var sets = new WeakHashSet<object>[count];
            for (int i = 0; i < count; i++)
            {
                // Every set holds kept plus an object of its own that nothing else references.
                sets[i] = new WeakHashSet<object> { kept, new object() };
            }
            return sets;
        }

        /// <summary>
        /// Each comparison gets a set of its own, as the first one removes the collected item.
        /// </summary>
        [Fact]
        public void CollectedItems_DropOut()
        {
            var kept = new object();
            var other = new object();
            // Five sets for the five checks below.
            var sets = SetsWithTemporaryItem(kept, 5);

            // Collecting, waiting for finalizers and collecting again gives the temporary objects
            // every chance to be reclaimed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            Assert.True(sets[0].SetEquals(new[] { kept }));
            Assert.True(sets[1].IsSubsetOf(new[] { kept }));
            // The set {kept} is a proper subset of {kept, other}.
            Assert.True(sets[2].IsProperSubsetOf(new[] { kept, other }));
            // The set {kept} is not a proper superset of {kept}.
            Assert.False(sets[3].IsProperSupersetOf(new[] { kept }));
            Assert.Equal(new[] { kept }, sets[4]);
            // Ensures kept is still alive at every check above.
            GC.KeepAlive(kept);
        }
    }

    public class ILMemberAccessorTests
    {
        private class Sample
        {
            private int _count = 3;
            private DateTime _date;
            /// <summary>
            /// The private parameterless constructor sets Name to "leer", which the constructor
            /// test reads back.
            /// </summary>
            private Sample() { Name = "leer"; }
            private Sample(int count) { _count = count; }
            public Sample(string name) { Name = name; }
            public string Name { get; set; }
            private string Secret { get { return "geheim"; } }
            public DateTime Date { get { return _date; } }
            public string Describe(int number) { return Name + number; }
        }

        private struct Point
        {
            public int X;
            public string Label;
        }

        [Fact]
        public void FieldAccessors_ReadAndWritePrivateFields()
        {
            var sample = new Sample("x");

            // The field initializer gives _count the value 3.
            Assert.Equal(3, ILMemberAccessor.GetPrivateClassMemberAccessor<int>(typeof(Sample), "_count")(sample));

            ILMemberAccessor.GetPrivateClassMemberSetter<int>(typeof(Sample), "_count")(sample, 7);
            Assert.Equal(7, ILMemberAccessor.GetPrivateClassMemberAccessor<int>(typeof(Sample), "_count")(sample));
        }

        [Fact]
        public void FieldSetter_UnboxesAStructField()
        {
            var sample = new Sample("x");
            var date = new DateTime(2020, 5, 17);

            // The setter is typed object, so the boxed DateTime must be unboxed into the DateTime
            // field.
            ILMemberAccessor.GetPrivateClassMemberSetter<object>(typeof(Sample), "_date")(sample, date);

            Assert.Equal(date, sample.Date);
        }

        [Fact]
        public void PropertyAccessors_GetAndSet()
        {
            var sample = new Sample("x");

            // The private getter is read through a delegate typed to string; the public one below
            // returns object.
            Assert.Equal("geheim", ILMemberAccessor.GetPrivateGetPropertyGeneric<string>(typeof(Sample), "Secret")(sample));
            Assert.Equal("x", ILMemberAccessor.GetPublicGetPropertyObject(typeof(Sample), "Name")(sample));

            ILMemberAccessor.GetPublicSetPropertyObject(typeof(Sample), "Name")(sample, "y");
            Assert.Equal("y", sample.Name);
        }

        [Fact]
        public void Constructors_CreateInstances()
        {
            Assert.Equal("leer", ILMemberAccessor.GetDefaultConstructorMethod<Sample>()().Name);

            // The delegate type decides the signature. The string constructor is reached through
            // Func<object, Sample>, so "neu" passes as object.
            var create = (Func<object, Sample>)ILMemberAccessor.GetConstructorMethod(typeof(Sample), typeof(Func<object, Sample>), typeof(Sample).GetConstructor(new[] { typeof(string) }));
            Assert.Equal("neu", create("neu").Name);

            // The private int constructor is found with NonPublic | Instance and sets _count to 9.
            var createWithCount = (Func<int, Sample>)ILMemberAccessor.GetConstructorMethod(typeof(Sample), typeof(Func<int, Sample>), typeof(Sample).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(int) }, null));
            Assert.Equal(9, ILMemberAccessor.GetPrivateClassMemberAccessor<int>(typeof(Sample), "_count")(createWithCount(9)));
        }

        [Fact]
        public void StructFieldAccessor_ReadsValueAndReferenceFields()
        {
            var point = new Point { X = 4, Label = "a" };

            // Reads one int field and one string field of the same struct.
            Assert.Equal(4, ILMemberAccessor.GetPublicStructMemberAccessor<int>(typeof(Point), "X")(point));
            Assert.Equal("a", ILMemberAccessor.GetPublicStructMemberAccessor<string>(typeof(Point), "Label")(point));
        }

        [Fact]
        public void InstanceMethodWrapper_PassesArgumentsAndReturnsTheResult()
        {
            // Describe takes an int, but the wrapper takes object, so 5 passes boxed. Name "x"
            // plus 5 gives "x5".
            var wrapper = (Func<Sample, object, string>)ILMemberAccessor.GetInstanceMethodWrapperDelegate(typeof(Sample), typeof(Func<Sample, object, string>), typeof(Sample).GetMethod("Describe"));

            Assert.Equal("x5", wrapper(new Sample("x"), 5));

            // The DateTime result comes back boxed as object. _date is never set, so it is the
            // default value.
            var dateWrapper = (Func<Sample, object>)ILMemberAccessor.GetInstanceMethodWrapperDelegate(typeof(Sample), typeof(Func<Sample, object>), typeof(Sample).GetProperty("Date").GetGetMethod());
            Assert.Equal(default(DateTime), dateWrapper(new Sample("x")));
        }
    }

    public class PropertyAccessorTests
    {
        [Fact]
        public void GetProperty_ReadsAnExistingPropertyAndRejectsAMissingOne()
        {
            // An anonymous type, whose property is read by name.
            var value = new { Cancelable = true };

            Assert.True(PropertyAccessor.HasProperty(value, "Cancelable"));
            Assert.Equal(true, PropertyAccessor.GetProperty(value, "Cancelable"));

            Assert.False(PropertyAccessor.HasProperty(value, "Missing"));
            // A missing property throws InvalidOperationException instead of returning null.
            Assert.Throws<InvalidOperationException>(() => PropertyAccessor.GetProperty(value, "Missing"));
        }
    }
}
