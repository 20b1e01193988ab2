/*
 * Defines a GroupBox subclass whose only added behavior is a set of dependency properties with
 * defaults, which styles, templates and bindings can read and set. The static constructor
 * registers every property and then points the default style key at BlueContainer, so WPF looks up
 * a style keyed by this type rather than the GroupBox one. The CLR properties are plain
 * GetValue/SetValue wrappers, and no code here reacts when any of them changes.
 */
using System.Windows;
using System.Windows.Controls;
using SELDAVEX.Common.UI.Resources;

namespace SELDAVEX.Common.UI
{
    public class BlueContainer : GroupBox
    {
        /// <summary>
        /// Each key field is assigned in the static constructor, which runs before any instance
        /// exists, so the wrappers below never read an unregistered property.
        /// </summary>
        public static readonly DependencyProperty IsAnimatedProperty;
        public static readonly DependencyProperty IsExpandedProperty;
        public static readonly DependencyProperty ExpanderPositionProperty;
        public static readonly DependencyProperty IsExpanderEnabledProperty;
        public static readonly DependencyProperty IsRoundedProperty;
        public static readonly DependencyProperty HasScrollViewerProperty;
        public static readonly DependencyProperty HeaderCornerRadiusProperty;
        public static readonly DependencyProperty HasDropShadowProperty;
        public static readonly DependencyProperty HasSeparatorProperty;
        public static readonly DependencyProperty IsExternalWindowContentPeresenterProperty;

        /// <summary>
        /// XAML and bindings set dependency properties through SetValue directly, so any logic
        /// added to these setters would be skipped; change handling belongs in PropertyMetadata
        /// callbacks instead.
        /// </summary>
        public bool IsExternalWindowContentPeresenter
        {
            get => (bool) GetValue(IsExternalWindowContentPeresenterProperty);
            set => SetValue(IsExternalWindowContentPeresenterProperty, value);
        }

        public bool HasSeparator
        {
            get => (bool) GetValue(HasSeparatorProperty);
            set => SetValue(HasSeparatorProperty, value);
        }

        public bool HasDropShadow
        {
            get => (bool) GetValue(HasDropShadowProperty);
            set => SetValue(HasDropShadowProperty, value);
        }
        
        public bool IsAnimated
        {
            get => (bool) GetValue(IsAnimatedProperty);
            set => SetValue(IsAnimatedProperty, value);
        }

        /// <summary>
        /// Unlike the other properties, which are bool or Dock, this one carries a CornerRadius
        /// whose default comes from the shared Measures resource.
        /// </summary>
        public CornerRadius HeaderCornerRadius
        {
            get => (CornerRadius) GetValue(HeaderCornerRadiusProperty);
            set => SetValue(HeaderCornerRadiusProperty, value);
        }

        public bool HasScrollViewer
        {
            get => (bool) GetValue(HasScrollViewerProperty);
            set => SetValue(HasScrollViewerProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool) GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public Dock ExpanderPosition
        {
            get => (Dock) GetValue(ExpanderPositionProperty);
            set => SetValue(ExpanderPositionProperty, value);
        }

        public bool IsExpanderEnabled
        {
            get => (bool) GetValue(IsExpanderEnabledProperty);
            set => SetValue(IsExpanderEnabledProperty, value);
        }

        public bool IsRounded
        {
            get => (bool) GetValue(IsRoundedProperty);
            set => SetValue(IsRoundedProperty, value);
        }

        /// <summary>
        /// Registers each property under the name of its wrapper, which XAML binding paths rely on.
        /// IsExpanded, IsExpanderEnabled, IsRounded and HasScrollViewer start true; IsAnimated,
        /// HasDropShadow, HasSeparator and IsExternalWindowContentPeresenter start false;
        /// ExpanderPosition starts at Dock.Left.
        /// </summary>
        static BlueContainer()
        {
            IsAnimatedProperty = DependencyProperty.Register("IsAnimated", typeof(bool), typeof(BlueContainer),
                new PropertyMetadata(false));
            IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(BlueContainer),
                new PropertyMetadata(true));
            ExpanderPositionProperty = DependencyProperty.Register("ExpanderPosition", typeof(Dock),
                typeof(BlueContainer), new PropertyMetadata(Dock.Left));
            IsExpanderEnabledProperty = DependencyProperty.Register("IsExpanderEnabled", typeof(bool),
                typeof(BlueContainer), new PropertyMetadata(true));
            IsRoundedProperty = DependencyProperty.Register("IsRounded", typeof(bool), typeof(BlueContainer),
                new PropertyMetadata(true));
            HasScrollViewerProperty = DependencyProperty.Register("HasScrollViewer", typeof(bool), typeof(BlueContainer),
                new PropertyMetadata(true));
            HeaderCornerRadiusProperty = DependencyProperty.Register("HeaderCornerRadius", typeof(CornerRadius),
                typeof(BlueContainer), new PropertyMetadata(Measures.BlueContainerHeaderCornerRadius));
            HasDropShadowProperty = DependencyProperty.Register("HasDropShadow", typeof(bool), typeof(BlueContainer), new PropertyMetadata(false));
            HasSeparatorProperty = DependencyProperty.Register("HasSeparator", typeof(bool), typeof(BlueContainer), new PropertyMetadata(false));
            IsExternalWindowContentPeresenterProperty = DependencyProperty.Register("IsExternalWindowContentPeresenter", typeof(bool), typeof(BlueContainer), new PropertyMetadata(false));

            // Without this override the control would take the GroupBox style and ignore any
            // template written for BlueContainer.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BlueContainer),
                new FrameworkPropertyMetadata(typeof(BlueContainer)));
        }

        public BlueContainer()
        {

        }
    }
}
