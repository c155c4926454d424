/*
 * Renders a templated tile note with front and back content that flips between the "Normal" and
 * "Flipped" visual states, and turns taps on template parts into public events. OnApplyTemplate
 * finds named parts, wires their Click, Tap and SizeChanged handlers, and applies the current
 * state without transitions. The delete, pin, add-pin and edit actions each run through a private
 * raiser that reads the TileNote in DataContext and passes its Id in TileEventArgs. The two
 * ellipsis text blocks are cached by OnApplyTemplate and shown or collapsed by the text
 * SizeChanged handlers, so those handlers do nothing until a template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace MelveNia.TileNotes.Controls
{
  /// <summary>
  /// The attributes declare only the flip buttons and view states, but OnApplyTemplate also looks
  /// up DeleteButton, PinButton, AddPinButton, TileViewer, FrontText, BackText, FrontElipses and
  /// BackElipses by name, and treats every part as optional.
  /// </summary>
  [TemplatePart(Name = "FlipButton", Type = typeof(ToggleButton))]
  [TemplateVisualState(GroupName = "ViewStates", Name = "Normal")]
  [TemplatePart(Name = "FlipButtonAlternative", Type = typeof(ToggleButton))]
  [TemplateVisualState(GroupName = "ViewStates", Name = "Flipped")]

  public class TileNoteDisplay : Control
  {
    public static readonly DependencyProperty FrontContentProperty = DependencyProperty.Register("FrontTile", typeof(Object), typeof(TileNoteDisplay), null);
    public static readonly DependencyProperty BackContentProperty = DependencyProperty.Register("BackTile", typeof(Object), typeof(TileNoteDisplay), null);
    /// <summary>
    /// Defaults to true, and ChangeVisualState maps true to the "Normal" state, so a new control
    /// starts in "Normal"; false selects "Flipped".
    /// </summary>
    public static readonly DependencyProperty IsFlippedProperty = DependencyProperty.Register("IsFlipped", typeof(bool), typeof(TileNoteDisplay), new PropertyMetadata(true));
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(TileNoteDisplay), null);

    /// <summary>
    /// Ellipsis markers from the template, set in OnApplyTemplate; they stay null until then or
    /// when the template lacks them, and the SizeChanged handlers skip their work while null.
    /// </summary>
    private TextBlock _frontElipses;
    private TextBlock _backElipses;

    public object FrontContent
    {
      get
      {
        return GetValue(FrontContentProperty); 
      }
      set
      {
        SetValue(FrontContentProperty, value);
      }
    }

    public object BackContent
    {
      get
      { 
        return GetValue(BackContentProperty);
      }
      set
      {
        SetValue(BackContentProperty, value);
      }
    }

    public bool IsFlipped
    {
      get 
      {
        return (bool)GetValue(IsFlippedProperty);
      }
      set
      {
        SetValue(IsFlippedProperty, value);
      }
    }

    public CornerRadius CornerRadius
    {
      get
      {
        return (CornerRadius)GetValue(CornerRadiusProperty);
      }
      set
      {
        SetValue(CornerRadiusProperty, value);
      }
    }

    public TileNoteDisplay()
    {
      // Makes the framework look up the default style and template keyed by this type, which is
      // what gives OnApplyTemplate parts to find.
      this.DefaultStyleKey = typeof(TileNoteDisplay);

      DoubleAnimation animation = new DoubleAnimation();
      animation.From = 173;
      animation.To = 0;
      animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));

      this.deleteAnimation = new Storyboard(); 
      this.deleteAnimation.Children.Add(animation);
    }

    /// <summary>
    /// OnApplyTemplate passes false so the first display jumps straight to the state; the flip
    /// handler passes true so the template's transitions can animate the change.
    /// </summary>
    private void ChangeVisualState(bool useTransitions)
    {
      if (IsFlipped)
      {
        VisualStateManager.GoToState(this, "Normal", useTransitions);
      }
      else
      {
        VisualStateManager.GoToState(this, "Flipped", useTransitions);
      }
    }

    /// <summary>
    /// Both flip buttons share this handler; IsFlipped is toggled first so ChangeVisualState reads
    /// the new value.
    /// </summary>
    private void FlipButton_Click(object sender, RoutedEventArgs e)
    {
      IsFlipped = !IsFlipped;
      ChangeVisualState(true);
    }

    /// <summary>
    /// Shows a modal OK/Cancel confirmation; only OK goes on to raise DeleteTile, and any other
    /// result leaves the note untouched.
    /// </summary>
    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
      MessageBoxResult result = MessageBox.Show("您确定您想要删除这个瓷砖笔记？", "删除？", MessageBoxButton.OKCancel);

      if (result == MessageBoxResult.OK)
      {
        this.OnDeleteClicked();
      }
    }

    private void PinButton_Click(object sender, RoutedEventArgs e)
    {
      this.OnPinClicked();
    }

    private void AddPinButton_Click(object sender, RoutedEventArgs e)
    {
      this.OnAddPinClicked();
    }

    private void Edit_Click(object sender, RoutedEventArgs e)
    {
      this.OnEditClicked();
    }

    public event TileActionHandler DeleteTile;

    /// <summary>
    /// The delegate is copied to a local so an unsubscription between the null check and the call
    /// cannot leave it null; the event carries the Id of the TileNote bound as DataContext, and
    /// PinTile, AddTile and EditTile follow the same pattern.
    /// </summary>
    private void OnDeleteClicked()
    {
      var handler = this.DeleteTile;

      if (handler != null)
      {
        TileNote note = this.DataContext as TileNote;

        handler(this, new MelveNia.TileNotes.TileEventArgs(note.Id));
      }
    }

    public event TileActionHandler PinTile;

    private void OnPinClicked()
    {
      var handler = this.PinTile;

      if (handler != null)
      {
        TileNote note = this.DataContext as TileNote;

        handler(this, new MelveNia.TileNotes.TileEventArgs(note.Id));
      }
    }

    /// <summary>
    /// Raised by AddPinButton, separately from PinButton's PinTile.
    /// </summary>
    public event TileActionHandler AddTile;

    private void OnAddPinClicked()
    {
      var handler = this.AddTile;

      if (handler != null)
      {
        TileNote note = this.DataContext as TileNote;

        handler(this, new MelveNia.TileNotes.TileEventArgs(note.Id));
      }
    }

    /// <summary>
    /// Raised by a tap on the TileViewer grid rather than by a button.
    /// </summary>
    public event TileActionHandler EditTile;

    private void OnEditClicked()
    {
      var handler = this.EditTile;

      if (handler != null)
      {
        TileNote note = this.DataContext as TileNote;

        handler(this, new MelveNia.TileNotes.TileEventArgs(note.Id));
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Each part is fetched by name and cast with as, so a missing or differently typed part is
      // skipped instead of throwing.
      ToggleButton flipButton = GetTemplateChild("FlipButton") as ToggleButton;
      if (flipButton != null)
      {
        flipButton.Click += FlipButton_Click;
      }

      ToggleButton flipButtonAlt = GetTemplateChild("FlipButtonAlternative") as ToggleButton;
      if (flipButtonAlt != null)
      {
        flipButtonAlt.Click += FlipButton_Click;
      }

      // Runs after the flip buttons are wired and without transitions, so the first rendering
      // already matches IsFlipped.
      ChangeVisualState(false);

      Button deleteButton = GetTemplateChild("DeleteButton") as Button;
      if (deleteButton != null)
      {
        deleteButton.Click += DeleteButton_Click;
      }

      Button pinButton = GetTemplateChild("PinButton") as Button;
      if (pinButton != null)
      {
        pinButton.Click += PinButton_Click;
      }

      Button addPinButton = GetTemplateChild("AddPinButton") as Button;
      if (addPinButton != null)
      {
        addPinButton.Click += AddPinButton_Click;
      }

      Grid tileView = GetTemplateChild("TileViewer") as Grid;
      if (tileView != null)
      {
        tileView.Tap += Edit_Click;
      }

      TextBlock front = GetTemplateChild("FrontText") as TextBlock;
      if (front != null)
      {
        front.SizeChanged += front_SizeChanged;
      }

      TextBlock back = GetTemplateChild("BackText") as TextBlock;
      if (back != null)
      {
        back.SizeChanged += back_SizeChanged;
      }

      // Cached after the SizeChanged subscriptions above; the order is harmless because
      // SizeChanged is raised by a later layout pass, not during subscription.
      this._frontElipses = GetTemplateChild("FrontElipses") as TextBlock;
      this._backElipses = GetTemplateChild("BackElipses") as TextBlock;
    }

    Storyboard deleteAnimation;

    /// <summary>
    /// Shows the back ellipsis only while the text block's rendered height exceeds 173: a height of
    /// 200 makes it Visible, while 173 or less collapses it. The check runs again on every size
    /// change, so shortening the text hides it again.
    /// </summary>
    private void back_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (this._backElipses != null)
      {
        TextBlock text = sender as TextBlock;

        if (text.ActualHeight > 173)
        {
          this._backElipses.Visibility = Visibility.Visible;
        }
        else
        {
          this._backElipses.Visibility = Visibility.Collapsed;
        }
      }
    }

    /// <summary>
    /// Applies the same rule as back_SizeChanged to the front text and its ellipsis.
    /// </summary>
    private void front_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (this._frontElipses != null)
      {
        TextBlock text = sender as TextBlock;

        if (text.ActualHeight > 173)
        {
          this._frontElipses.Visibility = Visibility.Visible;
        }
        else
        {
          this._frontElipses.Visibility = Visibility.Collapsed;
        }
      }
    }
  }
}
