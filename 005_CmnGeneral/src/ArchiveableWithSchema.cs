/*
 * Adds schema versioning to the Archive serializers. A type lists its schema numbers with
 * DefineSchema, and each member states with FieldSchema from which schema it is included or
 * removed. The generated serializer passes a schema number through the archive and makes it the
 * ActiveSchema of a SchemaContext. It then runs the Archiveable inner serializer with a member
 * filter that reads that number, and finally restores the previous context. Types marked
 * NoStoredSchema skip the schema step and use whatever context is already active.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace CmnGeneral
{
    public static class ArchiveableWithSchema
    {
        /// <summary>
        /// Archive context that carries the schema number that member filters compare against;
        /// CreateNew copies that number.
        /// </summary>
        public class SchemaContext : Archive.ArchiveContext
        {
            public Int32 ActiveSchema { get; set; }

            public SchemaContext(int activeSchema)
            {
                ActiveSchema = activeSchema;
            }

            public override Archive.ArchiveContext CreateNew()
            {
                return new SchemaContext(ActiveSchema);
            }
        }

        /// <summary>
        /// Attributes are sorted by ascending schema, and each one wraps the previous result as
        /// "ActiveSchema &gt;= schema ? this filter : earlier result", so the highest matching
        /// schema decides. Example: FieldSchema(1) with FieldSchema(3, REMOVE) gives active 2
        /// included, active 3 or more excluded, and active 0 excluded. Two attributes with the same
        /// schema throw.
        /// </summary>
        public static Expression SchemaFilterBuilder(MemberInfo memberInfo, ParameterExpression _context)
        {
            FieldSchemaAttribute[] arrAttrs = memberInfo.GetCustomAttributes<FieldSchemaAttribute>(false).ToArray();
            Array.Sort(arrAttrs, (attr1, attr2) => attr1.Schema.CompareTo(attr2.Schema));
            MemberExpression _schemaContextSchema = Expression.PropertyOrField(Expression.ConvertChecked(_context, typeof(SchemaContext)), "ActiveSchema");
            Int32? nPrevSchema = default(Int32?);
            // True when there are no attributes, so such members are always kept; otherwise false,
            // so a member is dropped below its lowest schema.
            Expression filterExpr = Expression.Constant(!arrAttrs.Any());
            foreach (FieldSchemaAttribute attr in arrAttrs)
            {
                if (nPrevSchema.HasValue && (nPrevSchema == attr.Schema))
                {
                    throw DebugHelp.NEW_EXCEPTION("Schemas must be unique!");
                }
                nPrevSchema = attr.Schema; // track previous
                filterExpr = Expression.Condition(
                    Expression.GreaterThanOrEqual(_schemaContextSchema, Expression.Constant(attr.Schema)),
                    attr.BuildFilter(memberInfo, _context),
                    filterExpr,
                    typeof(bool)
                    );
            }
            // The cast to SchemaContext inside filterExpr only runs when this type test passes;
            // any other context falls back to Archiveable's default filter.
            return Expression.Condition(
                Expression.TypeIs(_context, typeof(SchemaContext)),
                filterExpr,
                Archiveable.DefaultFilterBuilder(memberInfo, _context),
                typeof(bool)
            );
        }

        /// <summary>
        /// Compiles setup, inner serializer (built with SchemaFilterBuilder by default) and restore
        /// as one sequence with no try/finally, so the restore runs only if the inner call returns
        /// normally.
        /// </summary>
        public static Archiveable.SerializeClassDelegate<T> CreateSerializeClassMethod<T>(Func<MemberInfo, ParameterExpression, Expression> filterBuilder = null) where T : class
        {
            if (filterBuilder == null)
            {
                filterBuilder = SchemaFilterBuilder;
            }
            Archiveable.SerializeClassDelegate<T> inner = Archiveable.CreateSerializeClassMethod<T>(filterBuilder);
            ParameterExpression _obj = Expression.Parameter(typeof(T), "obj");
            ParameterExpression _ar = Expression.Parameter(typeof(Archive), "ar");
            return (Archiveable.SerializeClassDelegate<T>)Expression.Lambda(typeof(Archiveable.SerializeClassDelegate<T>), Expression.Block(
                    _BuildSchemaContextSetupExpr(typeof(T), _ar),
                    Expression.Invoke(Expression.Constant(inner), _obj, _ar),
                    _BuildSchemaContextRestoreExpr(typeof(T), _ar)
                ), _obj, _ar).Compile();
        }

        /// <summary>
        /// Same wrapping as the class version, with the struct passed by reference so the inner
        /// serializer can write into it.
        /// </summary>
        public static Archiveable.SerializeStructDelegate<T> CreateSerializeStructMethod<T>(Func<MemberInfo, ParameterExpression, Expression> filterBuilder = null) where T : struct
        {
            if (filterBuilder == null)
            {
                filterBuilder = SchemaFilterBuilder;
            }
            Archiveable.SerializeStructDelegate<T> inner = Archiveable.CreateSerializeStructMethod<T>(filterBuilder);
            ParameterExpression _obj = Expression.Parameter(typeof(T).MakeByRefType(), "obj");
            ParameterExpression _ar = Expression.Parameter(typeof(Archive), "ar");
            return (Archiveable.SerializeStructDelegate<T>)Expression.Lambda(typeof(Archiveable.SerializeStructDelegate<T>), Expression.Block(
                    _BuildSchemaContextSetupExpr(typeof(T), _ar),
                    Expression.Invoke(Expression.Constant(inner), _obj, _ar),
                    _BuildSchemaContextRestoreExpr(typeof(T), _ar)
                ), _obj, _ar).Compile();
        }
        
        /// <summary>
        /// Returns no step for NoStoredSchema types, matching the restore builder so that
        /// SaveContext and RestoreContext stay paired.
        /// </summary>
        private static Expression _BuildSchemaContextSetupExpr(Type objType, ParameterExpression _ar)
        {
            if (objType.IsDefined(typeof(NoStoredSchemaAttribute)))
            {
                return Expression.Empty();
            }

            IEnumerable<DefineSchemaAttribute> attrs = objType.GetCustomAttributes<DefineSchemaAttribute>(false);
            if (!attrs.Any())
            {
                throw new Exception(string.Format("No schemas defined on class {0}!", objType));
            }
            // The variable starts at the highest DefineSchema number and is passed to the one
            // generic Archive method named Process; Single throws if there is not exactly one such
            // method.
            ParameterExpression _schema = Expression.Variable(typeof(Int32), "schema");
            MethodInfo processIntMethod = typeof(Archive)
                    .GetMethods().Where(m => m.IsGenericMethod && (String.Compare(m.Name, "Process", StringComparison.Ordinal) == 0))
                    .Single().MakeGenericMethod(typeof(Int32));
            MethodInfo saveContextMethod = typeof(Archive).GetMethod("SaveContext");
            ConstructorInfo schemaContextConstructor = typeof(SchemaContext).GetConstructor(new Type[] { typeof(Int32) });
            MemberExpression _arContext = Expression.PropertyOrField(_ar, "Context");
            MemberExpression _arSchemaContextSchema = Expression.PropertyOrField(Expression.ConvertChecked(_arContext, typeof(SchemaContext)), "ActiveSchema");
            // SaveContext gets a new SchemaContext only when Context is not one already, and null
            // otherwise. The final cast of Context to SchemaContext throws InvalidCastException if
            // Context is not one at that point.
            return Expression.Block(new[] { _schema },
                    Expression.Assign(_schema, Expression.Constant(attrs.Max(s => s.Schema))),
                    Expression.Call(_ar, processIntMethod, _schema),
                    Expression.Call(_ar, saveContextMethod,
                        Expression.Condition(Expression.TypeIs(_arContext, typeof(SchemaContext)),
                            Expression.Constant(null, typeof(SchemaContext)),
                            Expression.New(schemaContextConstructor, _schema),
                            typeof(SchemaContext))
                        ),
                    Expression.Assign(_arSchemaContextSchema, _schema)
                    );
        }

        private static Expression _BuildSchemaContextRestoreExpr(Type objType, ParameterExpression _ar)
        {
            if (objType.IsDefined(typeof(NoStoredSchemaAttribute)))
            {
                return Expression.Empty();
            }
            return Expression.Call(_ar, typeof(CmnGeneral.Archive).GetMethod("RestoreContext"));
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    public class DefineSchemaAttribute : Attribute
    {
        public int Schema { get; protected set; }

        public DefineSchemaAttribute(int schema) { Schema = schema; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public class NoStoredSchemaAttribute : Attribute
    {
        public NoStoredSchemaAttribute() { }
    }

    /// <summary>
    /// May be repeated with distinct schema numbers; the compiler fills in the caller's line
    /// number, which goes to the base attribute with the sort order.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    public class FieldSchemaAttribute : ArchiveFieldAttribute
    {
        public enum OPERATION { INCLUDE, REMOVE }

        public int Schema { get; protected set; }

        public OPERATION Operation { get; protected set; }

        public FieldSchemaAttribute(int startingInSchema = 1, OPERATION operation = OPERATION.INCLUDE, int sortOrder = System.Int32.MaxValue, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1)
        : base(sortOrder, lineNumber)
        {
            Schema = startingInSchema;
            Operation = operation;
        }

        /// <summary>
        /// True for INCLUDE and false for REMOVE; because the method is virtual, subclasses can
        /// supply a filter that depends on the member or the context.
        /// </summary>
        public virtual Expression BuildFilter(MemberInfo memberInfo, ParameterExpression _context)
        {
            return Expression.Constant(Operation == OPERATION.INCLUDE);
        }
    }
}
