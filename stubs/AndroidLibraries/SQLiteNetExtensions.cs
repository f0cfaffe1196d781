// Stand-in for SQLiteNetExtensions (not served by NuGet here), over the real sqlite-net-pcl: the relationship
// attributes the models use (one-to-one and one-to-many, with the foreign key on the child's side) and the
// *WithChildren reads and writes and DeleteAll that the SQLClient pieces call. Children are read by their foreign
// key; written ones get the parent's key (children that left the list are let go, their key set to null); cascading
// (recursive) reads, writes and deletes follow the relationships that allow them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    // A relationship is no column of its own (sqlite-net ignores the property).
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToOneAttribute : RelationshipAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var elements = filter == null ? conn.Table<T>().ToList() : conn.Table<T>().Where(filter).ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element, recursive);
            }
            return elements;
        }

        static void GetChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var relationship in Relationship.Of(element.GetType()))
            {
                var key = conn.GetMapping(element.GetType()).PK.GetValue(element);
                var childMapping = conn.GetMapping(relationship.ChildType);
                var children = conn.Query(childMapping, "select * from \"" + childMapping.TableName + "\" where \"" + relationship.ForeignKeyColumn(conn) + "\" = ?", key);
                if (recursive && relationship.Cascades(CascadeOperation.CascadeRead))
                {
                    foreach (var child in children)
                    {
                        conn.GetChildren(child, true);
                    }
                }
                relationship.SetChildren(element, children);
            }
        }
    }

    public static class WriteOperations
    {
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.InsertElement(element, true);
            conn.WriteChildren(element, recursive, true);
        }

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            foreach (var element in elements)
            {
                conn.Insert(element);
                conn.WriteChildren(element, recursive, false);
            }
        }

        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects, bool recursive = false)
        {
            foreach (var element in objects.Cast<object>().ToList())
            {
                if (recursive)
                {
                    foreach (var relationship in Relationship.Of(element.GetType()).Where(r => r.Cascades(CascadeOperation.CascadeDelete)))
                    {
                        conn.DeleteAll(relationship.GetChildren(element), true);
                    }
                }
                conn.Delete(element);
            }
        }

        // Only an element with its key assigned replaces a row (an auto-increment key still 0 gets a new row).
        static void InsertElement(this SQLiteConnection conn, object element, bool replace)
        {
            var pk = conn.GetMapping(element.GetType()).PK;
            if (replace && !(pk.IsAutoInc && Equals(pk.GetValue(element), 0)))
            {
                conn.InsertOrReplace(element);
            }
            else
            {
                conn.Insert(element);
            }
        }

        // The children get the element's key; cascading writes store them (with their own children), else only their
        // keys are updated. Children of the element in the table that are not in its list any more are let go (unless
        // their key to it is their own primary key).
        static void WriteChildren(this SQLiteConnection conn, object element, bool recursive, bool replace)
        {
            var key = conn.GetMapping(element.GetType()).PK.GetValue(element);
            foreach (var relationship in Relationship.Of(element.GetType()))
            {
                var childMapping = conn.GetMapping(relationship.ChildType);
                var foreignKey = childMapping.FindColumnWithPropertyName(relationship.ForeignKey.Name);
                var kept = new List<object>();
                foreach (var child in relationship.GetChildren(element))
                {
                    foreignKey.SetValue(child, key);
                    if (recursive && relationship.Cascades(CascadeOperation.CascadeInsert))
                    {
                        conn.InsertElement(child, replace);
                        conn.WriteChildren(child, true, replace);
                    }
                    else
                    {
                        conn.Update(child);
                    }
                    kept.Add(childMapping.PK.GetValue(child));
                }
                if (foreignKey.Name == childMapping.PK.Name)
                {
                    continue;
                }
                var release = "update \"" + childMapping.TableName + "\" set \"" + foreignKey.Name + "\" = null where \"" + foreignKey.Name + "\" = ?";
                if (kept.Count > 0)
                {
                    release += " and \"" + childMapping.PK.Name + "\" not in (" + string.Join(",", kept.Select(k => "?")) + ")";
                }
                conn.Execute(release, new[] { key }.Concat(kept).ToArray());
            }
        }
    }

    // A relationship property of a model: its child type and the child's foreign key to the model.
    sealed class Relationship
    {
        PropertyInfo property;
        RelationshipAttribute attribute;

        public Type ChildType { get; private set; }
        public PropertyInfo ForeignKey { get; private set; }

        public static IEnumerable<Relationship> Of(Type type)
        {
            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<RelationshipAttribute>();
                if (attribute == null)
                {
                    continue;
                }
                var childType = attribute is OneToManyAttribute ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
                var foreignKey = childType.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == type);
                if (foreignKey == null)
                {
                    throw new InvalidOperationException("No foreign key of " + childType.Name + " to " + type.Name + " for " + type.Name + "." + property.Name);
                }
                yield return new Relationship { property = property, attribute = attribute, ChildType = childType, ForeignKey = foreignKey };
            }
        }

        public bool Cascades(CascadeOperation operation)
        {
            return (attribute.CascadeOperations & operation) != 0;
        }

        public string ForeignKeyColumn(SQLiteConnection conn)
        {
            return conn.GetMapping(ChildType).FindColumnWithPropertyName(ForeignKey.Name).Name;
        }

        public IEnumerable<object> GetChildren(object element)
        {
            var value = property.GetValue(element);
            if (value == null)
            {
                return new object[0];
            }
            return attribute is OneToManyAttribute ? ((IEnumerable)value).Cast<object>() : new[] { value };
        }

        public void SetChildren(object element, List<object> children)
        {
            if (attribute is OneToManyAttribute)
            {
                var list = (IList)Activator.CreateInstance(property.PropertyType);
                foreach (var child in children)
                {
                    list.Add(child);
                }
                property.SetValue(element, list);
            }
            else
            {
                property.SetValue(element, children.FirstOrDefault());
            }
        }
    }
}
