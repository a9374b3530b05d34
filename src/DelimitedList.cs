using System;
using System.IO.Pipes;
using System.Text;
using System.Collections.Generic;


/// <summary>
/// Список строк, разделенных запятыми
/// </summary>
internal sealed class DelimitedList
{
    /// <summary>
    /// Items can be replaced or edited directly, which bypasses the duplicate and empty-string
    /// checks in AddItem.
    /// </summary>
    public List<string> Items = new List<string>();
    public bool SortOnOutput = true;
    public char Separator = ',';

    public DelimitedList()
    {
    }

    /// <summary>
    /// Создает список из строки элементов, разделенных запятыми
    /// </summary>
    public DelimitedList(string s)
    {
        SetFromText(s);
    }
    /// <summary>
    /// Создает список на основе готового списка строк
    /// </summary>
    public DelimitedList(List<string> l)
    {
        // The given list is stored as is, without a copy or duplicate removal, so later changes
        // made through either reference show up in both.
        Items = l;
    }
    /// <summary>
    /// Элемент списка по индексу
    /// </summary>
    public string this[int index]
    {
        get { return Items[index]; }
    }

    /// <summary>
    /// Преобразовывает список в строку
    /// </summary>
    public string ToText()
    {
        return ToString();
    }

    /// <summary>
    /// Очищает список и добавляет элементы из строки
    /// </summary>
    public void SetFromText(string s)
    {
        Items.Clear();

        AddFromText(s);
    }

    /// <summary>
    /// Добавляет элементы из строки в список
    /// </summary>
    public void AddFromText(string s)
    {
        if (s != null)
        {
            // Line breaks separate items just like Separator. Consecutive separators give empty
            // pieces, and AddItem drops them.
            string[] temp = s.Split(new char[]{Separator, '\n', '\r'});
            foreach (string st in temp)
                AddItem(st.Trim(new char[]{'\n', '\r'}));
        }
    }

    /// <summary>
    /// Добавляет элемент в список, если его там еще нет
    /// </summary>
    private void AddItem(string s)
    {
        if ( ! Items.Contains(s) && s != string.Empty)
            Items.Add(s);
    }

    /// <summary>
    /// Возвращает элементы списка через разделитель, при необходимости отсортировав их
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder(); 

        // The sort happens in place, so calling ToString also reorders Items and changes what the
        // indexer returns.
        if (SortOnOutput)
            Items.Sort();

        foreach(string s in Items)
        {
            sb.Append(s);
            sb.Append(Separator);
        }

        // This drops the trailing separator. An empty list gives an empty string.
        if(sb.Length > 0)
            sb.Remove(sb.Length-1, 1);

        return sb.ToString();
    }

}
