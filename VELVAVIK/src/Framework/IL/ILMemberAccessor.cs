/*
 * Builds delegates that read or write instance fields and properties, create objects through a
 * constructor, or call an instance method, given only reflection metadata. Field access and
 * constructor or method calls are emitted as IL into DynamicMethods. Property access instead
 * builds an open-instance delegate from the property's get or set method. That delegate is then
 * wrapped by a private generic helper, which is looked up by name and closed over the runtime
 * types, so renaming a helper breaks its public caller. Each Private/Public pair only chooses the
 * binding flags for the name lookup. Nothing is cached: every call emits or reflects anew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace VELVAVIK.Framework.IL
{
    public static class ILMemberAccessor
    {
        /// <summary>
        /// GetField with NonPublic finds private fields declared on classType itself but not
        /// private fields of its base classes. A name that matches nothing yields a null FieldInfo.
        /// </summary>
        public static Action<object, T> GetPrivateClassMemberSetter<T>(Type classType, string memberName)
        {
            return GetClassMemberSetter<T>(classType, classType.GetField(memberName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Action<object, T> GetPublicClassMemberSetter<T>(Type classType, string memberName)
        {
            return GetClassMemberSetter<T>(classType, classType.GetField(memberName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// The delegate takes the target as object and casts it to classType before storing. A
        /// target of another type fails that cast when the delegate is invoked, not when it is
        /// built.
        /// </summary>
        public static Action<object, T> GetClassMemberSetter<T>(Type classType, FieldInfo fieldInfo)
        {
            // The final true lets the emitted IL skip visibility checks, which is what lets
            // private fields be written.
            DynamicMethod method = new DynamicMethod("SetMember", null, new Type[] { typeof(object), typeof(T) }, true);
            ILGenerator gen = method.GetILGenerator();
            gen.Emit(OpCodes.Ldarg_0);
            gen.Emit(OpCodes.Castclass, classType);
            gen.Emit(OpCodes.Ldarg_1);

            // When T already equals the field type, the value is stored as is. For example,
            // T=object with an int field takes the Unbox_Any branch below.
            if (fieldInfo.FieldType != typeof(T))
            {
                // Value-type fields take Unbox_Any here; reference-type fields take Castclass.
                if (fieldInfo.FieldType.IsValueType == true)
                {
                    gen.Emit(OpCodes.Unbox_Any, fieldInfo.FieldType);
                }
                else
                {
                    gen.Emit(OpCodes.Castclass, fieldInfo.FieldType);
                }
            }
            // Stfld consumes the cast target and the converted value pushed above, in that order.
            gen.Emit(OpCodes.Stfld, fieldInfo);
            gen.Emit(OpCodes.Ret);

            return (Action<object, T>)method.CreateDelegate(typeof(Action<object, T>));
        }

        public static Func<object, T> GetPrivateClassMemberAccessor<T>(Type classType, string memberName)
        {
            return GetClassMemberAccessor<T>(classType, classType.GetField(memberName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Func<object, T> GetPublicClassMemberAccessor<T>(Type classType, string memberName)
        {
            return GetClassMemberAccessor<T>(classType, classType.GetField(memberName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// No conversion is emitted between the field type and T, so the field is returned exactly
        /// as Ldfld leaves it on the stack.
        /// </summary>
        public static Func<object, T> GetClassMemberAccessor<T>(Type classType, FieldInfo fieldInfo)
        {
            DynamicMethod method = new DynamicMethod("GetMember", typeof(T), new Type[] { typeof(object) }, true);
            ILGenerator gen = method.GetILGenerator();
            gen.Emit(OpCodes.Ldarg_0);
            gen.Emit(OpCodes.Castclass, classType);
            gen.Emit(OpCodes.Ldfld, fieldInfo);
			gen.Emit(OpCodes.Ret);
            return (Func<object, T>)method.CreateDelegate(typeof(Func<object, T>));
        }

        public static Func<object, T> GetPrivateStructMemberAccessor<T>(Type structType, string memberName)
        {
            return GetStructMemberAccessor<T>(structType, structType.GetField(memberName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Func<object, T> GetPublicStructMemberAccessor<T>(Type structType, string memberName)
        {
            return GetStructMemberAccessor<T>(structType, structType.GetField(memberName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// The target arrives boxed as object. Unbox_Any copies the struct onto the stack, and
        /// Ldfld then reads the field from that copy.
        /// </summary>
        public static Func<object, T> GetStructMemberAccessor<T>(Type structType, FieldInfo fieldInfo)
        {
            DynamicMethod method = new DynamicMethod("GetMember", typeof(T), new Type[] { typeof(object) }, true);
            ILGenerator gen = method.GetILGenerator();
            gen.Emit(OpCodes.Ldarg_0);
            gen.Emit(OpCodes.Unbox_Any, structType);
            gen.Emit(OpCodes.Ldfld, fieldInfo);
            // A value-type field is boxed first, so that Unbox_Any can convert it to T; for a
            // reference type T, Unbox_Any works like Castclass.
            if (fieldInfo.FieldType.IsValueType)
            {
                gen.Emit(OpCodes.Box, fieldInfo.FieldType);
            }
            // Example: an int field read with T=object is boxed and then passed through Unbox_Any
            // object; with T=int it is boxed and unboxed back to int.
            gen.Emit(OpCodes.Unbox_Any, typeof(T));
            gen.Emit(OpCodes.Ret);
            return (Func<object, T>)method.CreateDelegate(typeof(Func<object, T>));
        }

        public static Func<object, object> GetPrivateGetPropertyObject(Type classType, string propertyName)
        {
            return GetGetPropertyObjectMethod(classType, classType.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Func<object, object> GetPublicGetPropertyObject(Type classType, string propertyName)
        {
            return GetGetPropertyObjectMethod(classType, classType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// GetGetMethod(true) also returns a non-public getter. The open-instance delegate takes
        /// the target as its first parameter, so Func&lt;classType, returnType&gt; calls the getter
        /// on whatever instance it is given.
        /// </summary>
        public static Func<object, object> GetGetPropertyObjectMethod(Type classType, PropertyInfo pi)
        {
            MethodInfo getter = pi.GetGetMethod(true);

            //Func<classType, pi.PropertyType>
            Delegate getterDelegate = Delegate.CreateDelegate(typeof(Func<,>).MakeGenericType(classType, getter.ReturnType), getter);
            // The helper is closed over classType and the getter's return type at run time,
            // because neither type is known statically here.
            return (Func<object, object>)typeof(ILMemberAccessor).GetMethod("CastDelegateToObjectFunc", BindingFlags.NonPublic | BindingFlags.Static).
            MakeGenericMethod(classType, getter.ReturnType).Invoke(null, new object[] { getterDelegate });
        }

        /// <summary>
        /// The target is cast to TPar on every call. A value-type result is boxed when it is
        /// returned as object.
        /// </summary>
        private static Func<object, object> CastDelegateToObjectFunc<TPar, TRet>(Delegate getterDelegate)
        {
            Func<TPar, TRet> func = (Func<TPar, TRet>)getterDelegate;
            return target => func((TPar)target);
        }

        public static Func<object, TRet> GetPrivateGetPropertyGeneric<TRet>(Type classType, string propertyName)
        {
            return GetGetPropertyGenericMethod<TRet>(classType, classType.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Func<object, TRet> GetPublicGetPropertyGeneric<TRet>(Type classType, string propertyName)
        {
            return GetGetPropertyGenericMethod<TRet>(classType, classType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// Invoke returns a Func&lt;object, propertyType&gt;. The outer cast succeeds when the
        /// property type equals TRet, or through Func's covariance when both are reference types
        /// and the property type converts to TRet; otherwise it throws InvalidCastException.
        /// </summary>
        public static Func<object, TRet> GetGetPropertyGenericMethod<TRet>(Type classType, PropertyInfo propertyInfo)
        {
            MethodInfo getter = propertyInfo.GetGetMethod(true);

            //Func<classType, pi.PropertyType>
            Delegate getterDelegate = Delegate.CreateDelegate(typeof(Func<,>).MakeGenericType(classType, getter.ReturnType), getter);
            return (Func<object, TRet>)typeof(ILMemberAccessor).GetMethod("CastDelegateToGenericFunc", BindingFlags.NonPublic | BindingFlags.Static).
            MakeGenericMethod(classType, getter.ReturnType).Invoke(null, new object[] { getterDelegate });
        }

        private static Func<object, TRet> CastDelegateToGenericFunc<TPar, TRet>(Delegate getterDelegate)
        {
            Func<TPar, TRet> func = (Func<TPar, TRet>)getterDelegate;
            return target => func((TPar)target);
        }

        /// <summary>
        /// MakeGenericMethod enforces T : TBase, so a concreteType that does not derive from TBase
        /// throws ArgumentException here. The result is a Func&lt;concreteType&gt; whose value is
        /// cast down on each call.
        /// </summary>
        public static Delegate CastFuncBaseToConcreteType<TBase>(Func<TBase> funcMethod, Type concreteType)
        {
            return (Delegate)typeof(ILMemberAccessor).GetMethod("CastFuncBaseToConcreteTypeMethod", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(concreteType, typeof(TBase)).Invoke(null, new object[] { funcMethod });
        }

        private static Func<T> CastFuncBaseToConcreteTypeMethod<T, TBase>(Func<TBase> funcMethod) where T : TBase
        {
            return () => (T)funcMethod();
        }

        public static Delegate CastFuncBaseToConcreteWithOneParameterType<TBase, TReturn>(Func<TBase, TReturn> funcMethod, Type concreteType)
        {
            return (Delegate)typeof(ILMemberAccessor)
                .GetMethod("CastFuncBaseToConcreteWithOneParameterTypeMethod", BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(concreteType, typeof(TBase), typeof(TReturn))
                .Invoke(null, new object[] { funcMethod });
        }

        /// <summary>
        /// The T argument is passed upward as TBase. The cast to TReturn is an identity cast, so
        /// for example a Func&lt;Animal, string&gt; becomes a Func&lt;Dog, string&gt; that calls
        /// the same function.
        /// </summary>
        private static Func<T, TReturn> CastFuncBaseToConcreteWithOneParameterTypeMethod<T, TBase, TReturn>(Func<TBase, TReturn> funcMethod) where T : TBase
        {
            return p => (TReturn)funcMethod(p);
        }

        public static Delegate CastActionBaseToConcreteWithOneParameterType<TBase>(Action<TBase> funcMethod, Type concreteType)
        {
            return (Delegate)typeof(ILMemberAccessor)
                .GetMethod("CastActionBaseToConcreteWithOneParameterTypeMethod", BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(concreteType, typeof(TBase))
                .Invoke(null, new object[] { funcMethod });
        }

        /// <summary>
        /// The same narrowing as above, for an action: the returned Action&lt;concreteType&gt;
        /// forwards its argument unchanged as TBase.
        /// </summary>
        private static Action<T> CastActionBaseToConcreteWithOneParameterTypeMethod<T, TBase>(Action<TBase> funcMethod) where T : TBase
        {
            return p => funcMethod(p);
        }

        public static Action<object, object> GetPrivateSetPropertyObject(Type classType, string propertyName)
        {
            return GetSetPropertyObjectMethod(classType, classType.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Action<object, object> GetPublicSetPropertyObject(Type classType, string propertyName)
        {
            return GetSetPropertyObjectMethod(classType, classType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// GetSetMethod(true) includes a non-public setter. The open-instance Action&lt;classType,
        /// propertyType&gt; takes the target first and the new value second.
        /// </summary>
        public static Action<object, object> GetSetPropertyObjectMethod(Type classType, PropertyInfo pi)
		{
            MethodInfo setter = pi.GetSetMethod(true);
			
            Delegate setterDelegate = Delegate.CreateDelegate(typeof(Action<,>).MakeGenericType(classType, pi.PropertyType), setter);
            return (Action<object, object>)typeof(ILMemberAccessor).GetMethod("CastDelegateToObjectAction", BindingFlags.NonPublic | BindingFlags.Static).
            MakeGenericMethod(classType, pi.PropertyType).Invoke(null, new object[] { setterDelegate });
        }

        private static Action<object, object> CastDelegateToObjectAction<TPar, TParValue>(Delegate setterDelegate)
        {
            Action<TPar, TParValue> action = (Action<TPar, TParValue>)setterDelegate;
            // Both arguments are cast on every call. A null value for a non-nullable value-type
            // property fails the unboxing cast with NullReferenceException.
            return (target, value) => action((TPar)target, (TParValue)value);
        }

        public static Action<object, TParValue> GetPrivateSetPropertyGeneric<TParValue>(Type classType, string propertyName)
        {
            return GetSetPropertyGenericMethod<TParValue>(classType, classType.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public static Action<object, TParValue> GetPublicSetPropertyGeneric<TParValue>(Type classType, string propertyName)
        {
            return GetSetPropertyGenericMethod<TParValue>(classType, classType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// The returned Action&lt;object, propertyType&gt; is cast to Action&lt;object,
        /// TParValue&gt;. This holds when TParValue equals the property type, or by Action's
        /// contravariance when TParValue is a reference type convertible to the property type.
        /// </summary>
        public static Action<object, TParValue> GetSetPropertyGenericMethod<TParValue>(Type classType, PropertyInfo propertyInfo)
        {
            MethodInfo setter = propertyInfo.GetSetMethod(true);

            Delegate setterDelegate = Delegate.CreateDelegate(typeof(Action<,>).MakeGenericType(classType, propertyInfo.PropertyType), setter);
            return (Action<object, TParValue>)typeof(ILMemberAccessor).GetMethod("CastDelegateToGenericAction", BindingFlags.NonPublic | BindingFlags.Static).
            MakeGenericMethod(classType, propertyInfo.PropertyType).Invoke(null, new object[] { setterDelegate });
        }

        private static Action<object, TParValue> CastDelegateToGenericAction<TPar, TParValue>(Delegate setterDelegate)
        {
            Action<TPar, TParValue> action = (Action<TPar, TParValue>)setterDelegate;
            return (target, value) => action((TPar)target, value);
        }

        /// <summary>
        /// Both overloads look up the parameterless constructor and emit a Func that calls it. With
        /// no parameters, the generic arguments taken below reduce to an empty list.
        /// </summary>
        public static Func<T> GetDefaultConstructorMethod<T>()
        {
            return (Func<T>)GetDefaultConstructorMethodIntern(typeof(T), typeof(Func<T>));
        }

        public static Func<object> GetDefaultConstructorMethod(Type objType)
        {
            return (Func<object>)GetDefaultConstructorMethodIntern(objType, typeof(Func<object>));
        }

        private static Delegate GetDefaultConstructorMethodIntern(Type objType, Type delegateType)
        {
            // Public and non-public constructors both qualify. The empty type array selects the
            // one taking no parameters, and null is returned if there is none.
            ConstructorInfo ctor = objType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null);
            return GetConstructorMethod(objType, delegateType, ctor);
        }

        public static Delegate GetConstructorMethod(Type objType, Type delegateType, ConstructorInfo ci)
        {
            // Dropping the last character of "System.Func`1" leaves the prefix "System.Func`", so
            // any Func arity matches. For example, the generic definition of Func<int, Foo> is
            // System.Func`2, which passes.
            bool isFuncType = delegateType.GetGenericTypeDefinition().FullName.StartsWith(typeof(Func<>).FullName.Substring(0, typeof(Func<>).FullName.Length - 1));
            if (!delegateType.IsGenericType || !isFuncType)
            {
                throw new ArgumentException("Der Delegate Type muss vom Typ Func<> sein!", "delegateType");
            }
            // Only the first n generic arguments become the parameters, n being the constructor's
            // parameter count. The remaining argument is the Func's result. For example, Func<int,
            // string, Foo> with a two-parameter constructor gives [int, string].
            Type[] parameters = delegateType.GetGenericArguments().Take(ci.GetParameters().Length).ToArray();
            // Giving objType as owner ties the method to that type, which lets it reach a
            // non-public constructor.
            DynamicMethod method = new DynamicMethod(string.Empty, objType, parameters, objType);
            var generator = method.GetILGenerator();
            generator.DeclareLocal(objType);
            //Parameter vom Stack legen
            for (int i = 0; i < ci.GetParameters().Length; i++)
            {
                generator.Emit(OpCodes.Ldarg, (short)i);
                // A value-type constructor parameter given as object is unboxed. Every other
                // reference-type parameter is cast; a value-type one is passed as is.
                if (ci.GetParameters()[i].ParameterType.IsValueType && parameters[i] == typeof(object))
                {
                    generator.Emit(OpCodes.Unbox_Any, ci.GetParameters()[i].ParameterType);
                }
                else if (!ci.GetParameters()[i].ParameterType.IsValueType)
                {
                    generator.Emit(OpCodes.Castclass, ci.GetParameters()[i].ParameterType);
                }
            }
            // Newobj consumes the converted arguments and pushes the new instance. The store and
            // load through the local declared above leave that instance for Ret.
            generator.Emit(OpCodes.Newobj, ci);
            generator.Emit(OpCodes.Stloc_0);
            generator.Emit(OpCodes.Ldloc_0);

            generator.Emit(OpCodes.Ret);

            return method.CreateDelegate(delegateType);
        }

        /// <summary>
        /// The delegate's first generic argument receives the target and is loaded without a cast.
        /// The next arguments map one by one onto mi's parameters, and for a Func the argument
        /// after them is the result type.
        /// </summary>
        public static Delegate GetInstanceMethodWrapperDelegate(Type objType, Type delegateType, MethodInfo mi)
        {
            bool isFuncType = delegateType.GetGenericTypeDefinition().FullName.StartsWith(typeof(Func<>).FullName.Substring(0, typeof(Func<>).FullName.Length - 1));
            bool isActionType = delegateType.GetGenericTypeDefinition().FullName.StartsWith(typeof(Action<>).FullName.Substring(0, typeof(Action<>).FullName.Length - 1));
            // Note that isFuncType and isActionType above call GetGenericTypeDefinition before
            // this IsGenericType test is reached.
            if (!delegateType.IsGenericType || (!isFuncType && !isActionType))
            {
                throw new ArgumentException("Der Delegate Type muss vom Typ Func<> oder Action<> sein!", "delegateType");
            }
            Type[] parameters;
            if (isFuncType)
            {
                // For a Func this keeps target, arguments and result, so parameters.Last() is the
                // result type. For an Action every generic argument is kept, and there is no
                // result.
                parameters = delegateType.GetGenericArguments().Take(mi.GetParameters().Length + 2).ToArray();
            }
            else
            {
                parameters = delegateType.GetGenericArguments();
            }

            // The DynamicMethod's own parameter list is always target plus mi's parameters. For
            // example, Func<Foo, object, int> for int Bar(int) gives parameters (Foo, object) and
            // an int result.
            DynamicMethod method = new DynamicMethod(string.Empty, isFuncType ? parameters.Last() : null, delegateType.GetGenericArguments().Take(mi.GetParameters().Length + 1).ToArray(), objType);
            var generator = method.GetILGenerator();
            generator.DeclareLocal(isFuncType ? parameters.Last() : objType);
            generator.Emit(OpCodes.Ldarg, (short)0);
            for (int i = 0; i < mi.GetParameters().Length; i++)
            {
                generator.Emit(OpCodes.Ldarg, (short)(i + 1));
                // A conversion is emitted only when the delegate's parameter is a strictly wider
                // type than mi's. In the example above, object versus int passes and takes
                // Unbox_Any int; identical types get no conversion.
                if (parameters[i + 1] != mi.GetParameters()[i].ParameterType && parameters[i + 1].IsAssignableFrom(mi.GetParameters()[i].ParameterType))
                {
                    if (mi.GetParameters()[i].ParameterType.IsValueType == true && parameters[i + 1] == typeof(object))
                    {
                        generator.Emit(OpCodes.Unbox_Any, mi.GetParameters()[i].ParameterType);
                    }
                    else
                    {
                        generator.Emit(OpCodes.Castclass, mi.GetParameters()[i].ParameterType);
                    }
                }
            }

            // Call binds to mi as given, without virtual dispatch. The target and arguments are
            // already on the stack in order.
            generator.Emit(OpCodes.Call, mi);
            if (isFuncType)
            {
                // A value-type result is boxed when the Func returns a reference type.
                if (mi.ReturnType.IsValueType && !parameters.Last().IsValueType)
                {
                    generator.Emit(OpCodes.Box, mi.ReturnType);
                }
                // The local was declared with the Func's result type, matching the value left on
                // the stack after any boxing.
                generator.Emit(OpCodes.Stloc_0);
                generator.Emit(OpCodes.Ldloc_0);
            }
            generator.Emit(OpCodes.Ret);

            return method.CreateDelegate(delegateType);
        }
    }
}
