/*
 * Checks the data model types: JSValue's building and reading of nested arrays and objects and its
 * failure paths, ObservableRangeCollection's silent batch operations, and the notifications
 * ObservableDictionary sends on add and replace. Each test drives a type through its public
 * methods and compares the values or recorded events against fixed expectations.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ElneTo;
using Xunit;

public class ModelTests
{
    [Fact]
    public void ObjectHoldingAnArrayIsReadBack()
    {
        // An empty JSValue is switched to its kind with SetArray or SetObject before items are
        // added; keys read back by index in the order they were added, so index 0 is "items".
        var array = new JSValue();
        array.SetArray();
        array.AddArrayItem(new JSValue(1));
        array.AddArrayItem(new JSValue("two"));
        var obj = new JSValue();
        obj.SetObject();
        obj.AddObjectItem("items", array);
        obj.AddObjectItem("done", new JSValue(true));

        Assert.Equal(JSValue.ValueType.OBJECT, obj.GetValueType());
        Assert.Equal(2, obj.GetDictonaryLength());
        Assert.Equal("items", obj.GetDictonaryKey(0));
        var items = obj.GetDictonaryValue("items");
        Assert.Equal(JSValue.ValueType.ARRAY, items.GetValueType());
        Assert.Equal(2, items.GetArrayLength());
        Assert.Equal(JSValue.ValueType.INTEGER, items.GetArrayItem(0).GetValueType());
        Assert.Equal("two", items.GetArrayItem(1).GetStringValue());
        Assert.True(obj.GetDictonaryValue("done").GetBoolValue());
    }

    [Fact]
    public void JSValueErrorPaths()
    {
        var number = new JSValue(3.5);
        // A number is neither array nor object: reading it as an array throws
        // ArrayTypeMismatchException, while adding array or object items throws
        // ApplicationException.
        Assert.Throws<System.ArrayTypeMismatchException>(() => number.GetArrayLength());
        Assert.Throws<System.ArrayTypeMismatchException>(() => number.GetArrayItem(0));
        Assert.Throws<System.ApplicationException>(() => number.AddArrayItem(new JSValue(1)));
        Assert.Throws<System.ApplicationException>(() => number.AddObjectItem("k", new JSValue(1)));

        var array = new JSValue();
        array.SetArray();
        Assert.Throws<System.IndexOutOfRangeException>(() => array.GetArrayItem(0));

        var obj = new JSValue();
        obj.SetObject();
        // A missing key gives a value of type DEFAULT instead of an exception, and a key index
        // past the end gives an empty string.
        Assert.Equal(JSValue.ValueType.DEFAULT, obj.GetDictonaryValue("missing").GetValueType());
        Assert.Equal("", obj.GetDictonaryKey(3));
    }

    [Fact]
    public void NestedSilentScopesRaiseOneResetAtTheEnd()
    {
        var collection = new ObservableRangeCollection<string>();
        var actions = new List<NotifyCollectionChangedAction>();
        collection.CollectionChanged += (s, e) => actions.Add(e.Action);

        // No event is raised inside the scopes, even after the inner one ends; only disposing the
        // outer scope raises a single Reset, after which the collection holds just "b".
        using (collection.BeginSilentOperation())
        {
            collection.SilentInsertItem("a", 0);
            using (collection.BeginSilentOperation())
            {
                collection.SilentInsertItem("b", 1);
                collection.SilentRemoveItem("a");
            }
            Assert.Empty(actions);
        }

        Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
        Assert.Equal(new[] { "b" }, collection);
    }

    [Fact]
    public void ObservableDictionaryTellsBindingsOfAddsAndReplacements()
    {
        var dictionary = new ObservableDictionary<string, int>();
        var changes = new List<string>();
        dictionary.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
        dictionary.CollectionChanged += (s, e) => changes.Add(e.Action.ToString());

        // Adding a key reports Count and Item[] before the Add event; replacing it reports only
        // Item[] and Replace, since Count does not change.
        dictionary["a"] = 1;
        dictionary["a"] = 2;

        Assert.Equal(new[] { "Count", "Item[]", "Add", "Item[]", "Replace" }, changes);
        Assert.Equal(2, dictionary["a"]);
        Assert.Single(dictionary);
    }
}
