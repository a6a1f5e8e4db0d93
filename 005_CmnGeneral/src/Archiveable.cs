/*
 * Uses expression trees to build compiled delegates that read or write an object's ArchiveField
 * members through an Archive. It also offers byte-array helpers around IArchiveable.Serialize.
 * CreateSerializeMethod takes the marked members in sorted order from GetArchiveMembers and wraps
 * each member's code in a condition built by the filter builder, which can consult the archive's
 * current context. Reference and Nullable members get a bool presence flag first. Arrays go to
 * ArchiveableArray, IArchiveable members call their own Serialize, and all other members go to
 * Archive.Process. Because one delegate serves both modes, the store and load sequences match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;

namespace CmnGeneral
{
    public static class Archiveable
    {
        //! Obtains a byte array representation of the object
		public static byte[] ToByteArray(this IArchiveable archiveable)
        {
            // The result holds exactly the bytes that Serialize wrote in store mode.
            MemoryStream stream = new MemoryStream();
            Archive ar = new Archive(stream, Archive.MODE.STORE);

            archiveable.Serialize(ar);

            return stream.ToArray();
        }

		//! Loads an object from a byte array
        public static T FromByteArray<T>(byte[] data) 
            where T : IArchiveable, new()
        {
            // T is built with its parameterless constructor and then filled in load mode. Bytes
            // left over after Serialize returns are ignored.
            MemoryStream stream = new MemoryStream(data);
            Archive ar = new Archive(stream, Archive.MODE.LOAD);

            T dataObj = new T();
            dataObj.Serialize(ar);

            return dataObj;
        }

        public static Expression DefaultFilterBuilder(MemberInfo memberInfo, ParameterExpression _context)
        {
            // A constant true condition, so every marked member is processed.
            return Expression.Constant(true);
        }

        public static SerializeClassDelegate<T> CreateSerializeClassMethod<T>(Func<MemberInfo, ParameterExpression, Expression> filterBuilder = null)
            where T : class
        {
            return (SerializeClassDelegate<T>)CreateSerializeMethod(typeof(T), typeof(SerializeClassDelegate<T>), filterBuilder);
        }
        public static SerializeStructDelegate<T> CreateSerializeStructMethod<T>(Func<MemberInfo, ParameterExpression, Expression> filterBuilder = null)
            where T : struct
        {
            return (SerializeStructDelegate<T>)CreateSerializeMethod(typeof(T), typeof(SerializeStructDelegate<T>), filterBuilder);
        }

        public static Delegate CreateSerializeMethod(Type objType, Type delegateType,
			Func<MemberInfo, ParameterExpression, Expression> filterBuilder = null)
		{
			Type objBeingSerializedType;
			// Value types are taken by reference, so loading changes the caller's struct; this
			// matches the ref parameter of SerializeStructDelegate.
			if(objType.IsValueType)
				objBeingSerializedType = objType.MakeByRefType();
			else
				objBeingSerializedType = objType;

			ParameterExpression _obj = Expression.Parameter(objBeingSerializedType, "obj");
			ParameterExpression _ar = Expression.Parameter(typeof(Archive), "ar");

			// Each call builds and compiles a new delegate.
			return Expression.Lambda(delegateType,
				_BuildSerializeMembersExpr(objType, filterBuilder, _obj, _ar), _obj, _ar).Compile();
		}

        private static Expression _BuildSerializeMembersExpr(Type objType,
			Func<MemberInfo, ParameterExpression, Expression> filterBuilder, ParameterExpression _obj, ParameterExpression _ar)
        {
			if(filterBuilder == null)
				filterBuilder = DefaultFilterBuilder;

            MemberInfo[] fields = GetArchiveMembers(objType);

            List<ParameterExpression> variables = new List<ParameterExpression>();
            List<Expression> body = new List<Expression>();

			// Add temporary context pointer
			ParameterExpression _context = Expression.Variable(typeof(Archive.ArchiveContext), "context");
			variables.Add(_context);
			// The context is read once at the start of each delegate call, so every member's
			// condition sees the same context.
			body.Add(Expression.Assign(_context, Expression.PropertyOrField(_ar, "Context")));

			// Build the conditions and serialization methods for each field
			foreach(MemberInfo memberInfo in fields)
			{
				// A false condition skips the member in both modes, so it must evaluate the same
				// way when storing and when loading.
				Expression condition = filterBuilder(memberInfo, _context);
				Expression memberSerializeExpr = _BuildSerializeMemberExpr(memberInfo, _obj, _ar);

				body.Add(Expression.Condition(condition, memberSerializeExpr, Expression.Empty(), typeof(void)));
			}

            return Expression.Block(variables, body);
        }

        private static Expression _BuildSerializeMemberExpr(MemberInfo memberInfo, ParameterExpression _obj, ParameterExpression _ar)
        {
            Type memberType = GetMemberType(memberInfo);

			// This is Process<bool>, used for the presence flag. The lookup relies on Archive
			// having exactly one generic Process method.
			MethodInfo archiveScalarMethodInfo = typeof(Archive).GetMethods()
				.Where(m => m.IsGenericMethod && String.Compare(m.Name, "Process", StringComparison.Ordinal) == 0)
				.Single()
				.MakeGenericMethod(typeof(bool)); // Generic argument doesn't matter, so we use bool as it is universally supported

            // Start with case where we will store variable value in a temp
            List<ParameterExpression> variables = new List<ParameterExpression>();
            Expression _memberValueExpr;
            // Properties go through a temporary variable. Fields are passed directly as the by-ref
            // argument of the Process calls.
            if(memberInfo.MemberType == MemberTypes.Property)
            {
                // create _memberValueExpr for call to SET
                ParameterExpression _memberValue = Expression.Variable(memberType, "memberValue");
                variables.Add(_memberValue);
                _memberValueExpr = _memberValue;
            }
            else
            {
                _memberValueExpr = _BuildMemberAccessExpr(memberInfo, _obj);
            }

            // Get serialization call
			Expression serializeCallExpr;
			if(memberType.IsArray) // Check if the member is an array
			{
				// Jagged arrays have rank 1 and pass this check; multi-dimensional arrays throw.
				if(memberType.GetArrayRank() != 1)
					throw new Archive.Exception("Archiveable does not support multi-dimensional arrays!");

				Type elementType = memberType.GetElementType();

				// Arrays of enums are processed as arrays of the enum's underlying type.
				if(elementType.IsEnum)
					elementType = Enum.GetUnderlyingType(elementType);

				// Figure out what kind of Process call we need
				string methodName;
				bool bGeneric;
				// The choice is: string elements use the non-generic SerializeStrings; classes and
				// IArchiveable types use SerializeClasses<T>; everything else uses
				// SerializeStructs<T>. Each lookup requires exactly one matching method.
				if(elementType == typeof(string))
				{
					methodName = "SerializeStrings";
					bGeneric = false;
				}
				else if(elementType.IsClass || typeof(IArchiveable).IsAssignableFrom(elementType))
				{
					methodName = "SerializeClasses";
					bGeneric = true;
				}
				else
				{
					methodName = "SerializeStructs";
					bGeneric = true;
				}

				// Grab method
				MethodInfo methodInfo = typeof(ArchiveableArray).GetMethods()
					.Where(m => m.IsGenericMethod == bGeneric && String.Compare(m.Name, methodName, StringComparison.Ordinal) == 0)
					.Single();

				if(methodInfo == null)
					throw new Exception(String.Format("Archiveable does not support elements of type {0}", elementType));

				// Build specific method
				if(bGeneric)
				{
					methodInfo = methodInfo.MakeGenericMethod(elementType);
					if(methodInfo == null)
						throw new Exception(String.Format("ArchiveableArray class does not support elements of type {0}", elementType));
				}

                // Make the actual call
                serializeCallExpr = Expression.Call(methodInfo, _memberValueExpr, _ar);
            }
			else
			{
				// Non-array members go through the type-based builder below.
				serializeCallExpr = _BuildSerializeMemberExpr(memberType, _memberValueExpr, _ar);
			}

            bool bMemberTypeIsReferenceType = memberType.IsValueType == false;
            // For reference and Nullable members, bPresent is computed from the current value and
            // passed to Process<bool>, which writes it when storing and replaces it from the
            // stream when loading. False sets the member to null; true processes the member.
            // Storing a null string therefore writes only one false byte.
            if (bMemberTypeIsReferenceType || memberType.IsNullableType())
            {
                ParameterExpression _bPresent = Expression.Variable(typeof(bool), "bPresent");
                variables.Add(_bPresent);

                // Create nullConstExpr
                ConstantExpression nullConstExpr = Expression.Constant(null, memberType);

                // Perform the stream check and nullifying in the final expression
                serializeCallExpr = Expression.Block(
                    Expression.Assign(_bPresent, Expression.NotEqual(_memberValueExpr, nullConstExpr)),
                    Expression.Call(_ar, archiveScalarMethodInfo, _bPresent),
                    Expression.Condition(_bPresent,
                        serializeCallExpr,
                        Expression.Assign(_memberValueExpr, nullConstExpr),
                        typeof(void)));
            }

            if(memberInfo.MemberType == MemberTypes.Property)
            {
                // Need to GET/SET around the serialization methods
                // In IL, this basically is Block(temp = _obj.Member, serializeCallExpr, _obj.Member = temp) 
                // Note that we are ASSUMING that serializeCallExpr's last instruction is a SET of all the anonymous
                // variables used as method parameters
                MemberExpression _objMemberExpr = _BuildMemberAccessExpr(memberInfo, _obj);
                // The value is copied out, processed, and copied back. The setter therefore runs
                // when storing as well as when loading.
                serializeCallExpr =
                    Expression.Block(
                        // Do a GET
                        Expression.Assign(_memberValueExpr, _objMemberExpr),
                        
                        // Do the serialize method that modifies the temp value
                        serializeCallExpr,

                        // Do a SET
                        Expression.Assign(_objMemberExpr, _memberValueExpr));
            }

            // Scopes the temp and flag variables to this member's block.
            return Expression.Block(variables, serializeCallExpr);
        }

        private static MemberExpression _BuildMemberAccessExpr(MemberInfo memberInfo, ParameterExpression _obj)
        {
            // Static members are accessed with a null instance. For a property, the first accessor
            // decides whether it is static.
            bool bStatic = memberInfo is FieldInfo
                ? ((FieldInfo)memberInfo).IsStatic
                : ((PropertyInfo)memberInfo).GetAccessors(true)[0].IsStatic;
            return Expression.MakeMemberAccess(bStatic ? null : _obj, memberInfo);
        }

        private static Expression _BuildSerializeMemberExpr(Type memberType, Expression _memberValue, ParameterExpression _ar)
        {
			Expression serializeCallExpr;

			// Check string type
			if(memberType == typeof(string))
			{
				// Strings use Process(ref string). A null string never reaches this call through
				// the class builder, because the presence flag handles null first.
				MethodInfo archiveMethodInfo = typeof(Archive).GetMethod("Process", new Type[] { memberType.MakeByRefType() });
				serializeCallExpr = Expression.Call(_ar, archiveMethodInfo, _memberValue);
			}
			else
			{
				List<ParameterExpression> variables = new List<ParameterExpression>();
				List<Expression> body = new List<Expression>();

				Type valueType = memberType;

				//
				// Build reference type init code
				//
				if(memberType.IsNullableType(out valueType) || memberType.IsValueType == false)
				{
					Expression defaultValueExpr;
					if (valueType.IsValueType)
					{
						defaultValueExpr = Expression.ConvertChecked(Expression.Default(valueType), memberType);
					}
                    else
					{
                        // Expression.New requires a parameterless constructor; without one,
                        // building the delegate throws.
                        defaultValueExpr = Expression.New(memberType);
					}

					body.Add(
						Expression.IfThen(
							Expression.Equal(_memberValue, Expression.Constant(null, memberType)),
							Expression.Assign(_memberValue, defaultValueExpr)));
				}

				//
				// Actually call the Process method to read/write the member value
				//
				if(typeof(IArchiveable).IsAssignableFrom(memberType))
				{
					// IArchiveable members are written or read by their own Serialize(Archive),
					// found on the declared member type.
					body.Add(Expression.Call(_memberValue, memberType.GetMethod("Serialize", new Type[] { typeof(Archive) }), _ar));
				}
				else
				{
					// Check for enum
					if(valueType.IsEnum)
						valueType = Enum.GetUnderlyingType(valueType);

					// Begin method call expression
					Expression callExpr;

					// Create variable representing memberValue
					if(memberType == valueType)
						callExpr = _memberValue;
					else
					{
						// A temporary variable of the underlying type is used when it differs from
						// the member type, as with enums and Nullable values.
						ParameterExpression tempVar = Expression.Variable(valueType, "temp");
						variables.Add(tempVar);
						callExpr = tempVar;
					}

					// Check if we're a DateTime
					if(valueType == typeof(DateTime))
					{
						// DateTime members use Process(ref DateTime), which reads or writes 12
						// bytes.
						MethodInfo archiveMethodInfo = typeof(Archive).GetMethod("Process", new Type[] { valueType.MakeByRefType() });
						callExpr = Expression.Call(_ar, archiveMethodInfo, callExpr);
					}
					else
					{
						// Check if we're trivial
						MethodInfo archiveMethodInfo = typeof(Archive).GetMethods()
							.Where(m => m.IsGenericMethod && String.Compare(m.Name, "Process", StringComparison.Ordinal) == 0)
							.Single();

						if (archiveMethodInfo == null)
						{
							throw new Exception("Could not find generic Process method!");
						}

						// Process<T> only constrains T to struct. At run time Archive's Buffer
						// calls still require a primitive type, so other structs fail when the
						// delegate runs, not when it is built.
						archiveMethodInfo = archiveMethodInfo.MakeGenericMethod(valueType);
						if(archiveMethodInfo == null)
							throw new Exception(String.Format("Archive class does not support members of type {0}!", valueType));

						callExpr = Expression.Call(_ar, archiveMethodInfo, callExpr);
					}

					// Check if we need to enum cast
					if(memberType != valueType)
					{
						// The temporary variable is the last one added above. The block converts
						// into it with checking, processes it, then converts back. For example, an
						// enum based on byte with value 2 travels as the single byte 02, and an
						// int? holding 5 is processed as the int 5.
						ParameterExpression tempVar = variables[variables.Count - 1];
						callExpr = Expression.Block(
							Expression.Assign(tempVar, Expression.ConvertChecked(_memberValue, valueType)),
							callExpr,
							Expression.Assign(_memberValue, Expression.ConvertChecked(tempVar, memberType)));
					}
					body.Add(callExpr);
				}

				serializeCallExpr = Expression.Block(variables, body);
			}
            return serializeCallExpr;
        }

        //! Returns a sorted list of archive members
        public static MemberInfo[] GetArchiveMembers(Type classType)
        {
            // Only members declared on this exact type that carry ArchiveField are found.
            // Inherited members are left out; static and non-public members are included.
            MemberInfo[] fields = classType.FindMembers(MemberTypes.Field | MemberTypes.Property,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly,
                (memberInfo, criteria) => { return memberInfo.IsDefined(typeof(ArchiveFieldAttribute)); },
                null).ToArray();

            // Sort the member list
            Comparison<MemberInfo> comparison = delegate(MemberInfo x, MemberInfo y)
            {
                // Array.Sort may compare an element with itself, and returning 0 there keeps the
                // uniqueness check below from throwing.
                if(object.ReferenceEquals(x, y))
                    return 0;

                // A member may carry several ArchiveField attributes, and the smallest SortOrder
                // among them decides its position.
                int xVal = x.GetCustomAttributes<ArchiveFieldAttribute>().Min(a => a.SortOrder);
                int yVal = y.GetCustomAttributes<ArchiveFieldAttribute>().Min(a => a.SortOrder);

                // Two members with the same key, such as both using ArchiveField(5), make sorting
                // throw.
                if(xVal == yVal)
                    throw DebugHelp.NEW_EXCEPTION("Sort order values must be unique!");

                return xVal.CompareTo(yVal);
            };
            Array.Sort(fields, comparison);
            
            return fields;
        }

		//! Returns a member info's type
		public static Type GetMemberType(MemberInfo memberInfo)
		{
            Type memberType;
			// Only properties and fields have a member type here; any other member kind throws.
			if(memberInfo.MemberType == MemberTypes.Property)
                memberType = ((PropertyInfo)memberInfo).PropertyType;
			else if(memberInfo.MemberType == MemberTypes.Field)
                memberType = ((FieldInfo)memberInfo).FieldType;
            else
                throw new Exception(String.Format("Archiveable does not support members of type {0}", memberInfo.MemberType.ToString()));

            return memberType;
		}

        //! Checks if a class is a nullable structure
        public static bool IsNullableType(this Type type)
        {
            // True only for a closed Nullable<T>, such as int?.
            return type.IsGenericType && (typeof(Nullable<>) == type.GetGenericTypeDefinition());
        }

        //! Checks if a class is a nullable structure and obtains the structure type
        public static bool IsNullableType(this Type type, out Type baseType)
        {
            bool bNullable = IsNullableType(type);
            if(bNullable)
            {
                // Returns T for Nullable<T>; for any other type, baseType is the type itself.
                baseType = type.GetGenericArguments()[0];
                return bNullable;
            }

            baseType = type;
            return bNullable;
        }

		//! Returns a member info's value
		public static object GetMemberValue(MemberInfo memberInfo, object obj)
		{
            object value;
			// Reads the value by reflection, boxing value types; static members accept a null obj.
			if(memberInfo.MemberType == MemberTypes.Property)
				value = ((PropertyInfo)memberInfo).GetValue(obj);
			else if(memberInfo.MemberType == MemberTypes.Field)
				value = ((FieldInfo)memberInfo).GetValue(obj);
            else
				throw new Exception(String.Format("Archiveable does not support members of type {0}", memberInfo.MemberType.ToString()));

            return value;
		}

		public static void SetMemberValue(MemberInfo memberInfo, object obj, object memberValue)
		{
			// Assigns the value by reflection; the value must be convertible to the member's type.
			if(memberInfo.MemberType == MemberTypes.Property)
				((PropertyInfo)memberInfo).SetValue(obj, memberValue);
			else if(memberInfo.MemberType == MemberTypes.Field)
				((FieldInfo)memberInfo).SetValue(obj, memberValue);
			else
				throw new Exception(String.Format("Archiveable does not support members of type {0}", memberInfo.MemberType.ToString()));
		}

        /// <summary>
        /// Classes are passed by value, because loading fills in the existing instance.
        /// </summary>
        public delegate void SerializeClassDelegate<T>(T obj, Archive ar) where T : class;
        /// <summary>
        /// Structs are passed by ref so that loaded values reach the caller's variable.
        /// </summary>
        public delegate void SerializeStructDelegate<T>(ref T obj, Archive ar) where T : struct;
	}
}
