/*
 * Names the attributes and event slots a UI element can carry. They range from plain values such
 * as text, visible and enabled to callbacks such as onclick, onchange and onscroll. The UI code
 * passes a member of this enum as the evnt argument of CustomEventDelegate, as VerticalListBox
 * does with onscroll.
 */
namespace com.prirovel.client.luaj
{
    public enum SysUIAttribute
    {
        name,
        visible,
        text,
        url,
        /// <summary>
        /// The trailing underscore is there because checked is a C# keyword.
        /// </summary>
        checked_,
        minvalue,
        maxvalue,
        value,
        percentage,
        uielement,
        animating,
        transition,
        placeholder,
        labels,
        urls,
        selected,
        animate,
        position,
        alt,
        date,
        header,
        minwindow,
        maxwindow,
        properties,
        enabled,
        fullscreen,
        player,
        tabs,
        data,
        templates,
        setdata,
        imgdata,
        onselect,
        onclick,
        onchange,
        onrowclick,
        onrowchange,
        onrowselect,
        onloaded,
        onswipe,
        onlongpress,
        onrowlongpress,
        onscroll,
        index,
        noop,
        page,
        pages,
        _EMPTY,
    }
}
