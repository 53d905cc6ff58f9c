/*
 * Supplies an empty permission list and a cache of runtime-emitted DynamicEntity subclasses keyed
 * by class name. Type creation runs under one lock that guards both the name cache and the lazily
 * created in-memory module, so each name is emitted once per process.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace EntityServices.Utilities
{
    public class EmployeePermission
    {
        public string Display { get; set; }
    }

    public static class EntityTools
    {
        private static readonly object _typeLock = new object();
        /// <summary>
        /// Keyed by className. The types live for the whole process, since a Run-only dynamic
        /// assembly is never unloaded.
        /// </summary>
        private static readonly Dictionary<string, Type> _dynamicTypes = new Dictionary<string, Type>();
        private static ModuleBuilder _moduleBuilder;

        // The product's schema holds no permission table: an employee has no named permissions.
        public static List<EmployeePermission> GetEmployeePerms(PersistenceManager pm, QueryStrategy qs, long employeeId)
        {
            return new List<EmployeePermission>();
        }

        // The row type of a pass-through query: a DynamicEntity subclass named className,
        // emitted once and reused. A type already made (not null) is returned as it is.
        public static Type CreateType(Type type, string className, ILoggingService logger, string loggingLevel)
        {
            if (type != null)
            {
                return type;
            }

            lock (_typeLock)
            {
                // Checked inside the lock so that two threads asking for the same name get the
                // same Type; a module can define a given name only once.
                if (_dynamicTypes.TryGetValue(className, out var existing))
                {
                    return existing;
                }

                // Built on first need and shared by every later type.
                if (_moduleBuilder == null)
                {
                    var assembly = AssemblyBuilder.DefineDynamicAssembly(
                        new AssemblyName("EntityServices.DynamicEntities"), AssemblyBuilderAccess.Run);
                    _moduleBuilder = assembly.DefineDynamicModule("EntityServices.DynamicEntities");
                }

                var builder = _moduleBuilder.DefineType(className, TypeAttributes.Public | TypeAttributes.Class,
                    typeof(DynamicEntity));
                // Only a public parameterless constructor is added; everything else comes from
                // DynamicEntity.
                builder.DefineDefaultConstructor(MethodAttributes.Public);
                var created = builder.CreateType();
                _dynamicTypes.Add(className, created);
                logger?.LogTrace($"EntityTools: created dynamic entity type {className}", loggingLevel);
                return created;
            }
        }
    }
}
