/*
 * Lays children out as equal squares in rows that wrap at the panel width. The first visible child
 * can be enlarged to span several cells on each side in the top-left corner, with the following
 * rows flowing around it. Measure works out how many cells fit in a row, shrinks the featured span
 * until it fits both the height and the row count, and stores that span in _currentFeaturedSize
 * before measuring each child. Arrange reuses the stored span, so it must follow a Measure.
 * Children whose row would end below the panel's height get an empty measure and a zero rectangle.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;


namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies {

    public class SquaresStrategy : DependencyObject, IPanelStrategy {
        private StrategyBasedPanel _panel;
        /// <summary>
        /// Featured span actually used, in cells per side. Measure sets it and Arrange reads it,
        /// and it can be smaller than FeaturedSize.
        /// </summary>
        private int _currentFeaturedSize = 1;

        /// <summary>
        /// Number of elements to used to size the featured element
        /// </summary>
        [Description("Number of elements to used to size the featured element (the first one)")]
        [Category("Layout")]
        public double ElementSize {
            get { return (double)GetValue(ElementSizeProperty); }
            set { SetValue(ElementSizeProperty, value); }
        }

        /// <summary>
        /// Side of one square cell, default 95. Each layout property invalidates the attached
        /// panel's measure when it changes.
        /// </summary>
        public static readonly DependencyProperty ElementSizeProperty = DependencyPropertyFactory.Register(
            () => ElementSizeProperty, (double)95, (snd, v) => { InvalidateMeasures(snd); });
        
        
        
        /// <summary>
        /// Number of pixels separating 2 elements
        /// </summary>
        [Description("Margin between elements")]
        [Category("Layout")]
        public double InterElementMargin {
            get { return (double)GetValue(InterElementMarginProperty); }
            set { SetValue(InterElementMarginProperty, value); }
        }

        public static readonly DependencyProperty InterElementMarginProperty = DependencyPropertyFactory.Register(
            () => InterElementMarginProperty, (double)10, (snd, v) => { InvalidateMeasures(snd); });        
        
        
        
        /// <summary>
        /// Size of the featured element when 1 element out of
        /// </summary>
        [Description("Squared size of an element")]
        [Category("Layout")]
        public int FeaturedSize {
            get { return (int)GetValue(FeaturedSizeProperty); }
            set { SetValue(FeaturedSizeProperty, value); }
        }

        public static readonly DependencyProperty FeaturedSizeProperty = DependencyPropertyFactory.Register(
            () => FeaturedSizeProperty, (int)1, (snd, v) => { InvalidateMeasures(snd); });        
        


        /// <summary>
        /// Gets or sets the data template for this strategy.
        /// </summary>
        /// <value>The template override.</value>
        [Description("Template to use when this strategy is active")]
        [Category("Appearance")]
        public DataTemplate TemplateOverride {
            get { return (DataTemplate)GetValue(TemplateOverrideProperty); }
            set { SetValue(TemplateOverrideProperty, value); }
        }

        public static readonly DependencyProperty TemplateOverrideProperty = DependencyPropertyFactory.Register(
            () => TemplateOverrideProperty, default(DataTemplate));



        /// <summary>
        /// Gets the number of elements the current size can accommodate.
        /// </summary>
        [Description("Return the number of elements the current width & height can accomodate")]
        [Category("Misc")]
        public int CalculatedCapacity {
            get { return (int)GetValue(CalculatedCapacityProperty); }
        }

        public static readonly DependencyProperty CalculatedCapacityProperty = DependencyPropertyFactory.Register(
            () => CalculatedCapacityProperty, 0);
        


        private static void InvalidateMeasures(object snd) {
            var s = snd as SquaresStrategy;
            var p = s._panel;
            if (p == null) {
                return;
            }
            p.InvalidateMeasure();
        }
        

        public void OnAttached(StrategyBasedPanel panel) {
            _panel = panel;
        }

        public void OnDetached() {
            _panel = null;
        }

        /// <summary>
        /// Requires OnAttached to have run first, because the panel's Height and MaxHeight are read
        /// below.
        /// </summary>
        public Size Measure(ICollection<UIElement> children, Size availableSize) {
            // A span under one cell is raised to 1 through the property itself, so the stored
            // value changes too.
            if (FeaturedSize < 1) {
                FeaturedSize = 1;
            }
            
            // Collapsed children get an empty measure and are left out of pc and the cells below.
            children = children.Where(c => {
                                 if (c.Visibility == Visibility.Collapsed) {
                                     c.Measure(Size.Empty);
                                     return false;
                                 } 
                                 return true;
            }).ToArray();
            
            var pc = children.Count;
            
            var width = availableSize.Width;
            
            // By convention, the height of the panel is restrained with the element size (which is a square)
            // This does not break the layout, as the availableSize.Height is used when calculating the number
            // of children that can fit in the panel.
            var height = double.IsNaN(_panel.Height) ? availableSize.Height : Math.Min(availableSize.Height, _panel.Height);
            // The height is the smallest of the available height, the panel's explicit Height and
            // its MaxHeight, with NaN meaning unset. It limits the featured span and decides which
            // rows get a real size.
            height = double.IsNaN(_panel.MaxHeight) ? height : Math.Min(height, _panel.MaxHeight);

            // In this case, the panel is used in a unconstrained container. We just simulate 
            // a 1 row layout
            if (double.IsInfinity(width)) {
                // h here is the total row width, pc cells plus pc - 1 gaps. It is returned as the
                // desired width, with one cell of height.
                var h = pc*ElementSize + (pc - 1)*InterElementMargin;
                _currentFeaturedSize = 1;
                var childSize = new Size(ElementSize, ElementSize);
                children.ForEach(c => c.Measure(childSize));
                return new Size(h, ElementSize);
            }

            // Cells per row: one gap is added to the width so the last cell needs no trailing
            // margin. With ElementSize 95, margin 10 and width 530, (530 + 10) / (95 + 10)
            // truncates to 5.
            var capacity = (int) ((width + InterElementMargin)/(ElementSize + InterElementMargin));

            if (capacity < 1) {
                capacity = 1;
            }

            // When fewer children exist than a row holds, the result is a single row exactly as
            // wide as the children, with no featured enlargement.
            if (capacity > pc) {
                var w = pc * ElementSize + (pc - 1) * InterElementMargin;
                _currentFeaturedSize = 1;
                var childSize = new Size(ElementSize, ElementSize);
                children.ForEach(c => c.Measure(childSize));
                return new Size(w, ElementSize);
            }

            // The featured square must leave at least one free column in its rows, hence capacity
            // - 1. With a single column it stays one cell.
            _currentFeaturedSize = capacity > 1? Math.Min(FeaturedSize, capacity - 1) : 1;

            int targetHeight;
            // Shrinks the span until it fits the height and until the rows needed are at least as
            // many as the span. At span 1, pc is at least capacity, so targetHeight is at least 1
            // and the loop ends.
            while (true) {
                var sizeNeeded = _currentFeaturedSize*ElementSize + (_currentFeaturedSize - 1)*InterElementMargin;
                if (sizeNeeded > height && _currentFeaturedSize > 1) {
                    _currentFeaturedSize--;
                    continue;
                }
                
                // Each ordinary child takes one cell and the featured child takes span squared.
                // With 10 children, capacity 5 and span 2, hc is 9 + 4 = 13, and targetHeight
                // rounds 13 / 5 up to 3 rows, which covers the span of 2.
                var hc = (pc - 1) + _currentFeaturedSize*_currentFeaturedSize; 
                targetHeight = hc/capacity;
                if (hc%capacity > 0) {
                    targetHeight++;
                }
                
                // Make sure the element don't overlap on the vertical side
                if (targetHeight >= _currentFeaturedSize) {
                    break;
                }
                
                _currentFeaturedSize--;
            }
            // In the example, the desired size is 5*95 + 4*10 = 515 wide by 3*95 + 2*10 = 305
            // high. The width here is a full row even when the last row is only partly filled.
            var measuredWidth = capacity*ElementSize + (capacity - 1)*InterElementMargin;
            var measuredHeight = targetHeight*ElementSize + (targetHeight - 1)*InterElementMargin;

            var desiredSize = new Size(measuredWidth, measuredHeight);
            var featuredSize = ElementSize * _currentFeaturedSize + (_currentFeaturedSize  - 1)*InterElementMargin;
            var normalSize = new Size(ElementSize, ElementSize);

            var currentX = 1;
            var currentY = 1;
            // Follows the same cell order Arrange uses. After the featured child the cursor moves
            // to the column past its span. In the next rows covered by the span, a child at column
            // 1 is treated as sitting just after the featured columns.
            foreach (var c in children) {
                var currentYOffset = currentY*ElementSize + (currentY - 1)*InterElementMargin;
                // currentYOffset is the bottom edge of the current row. A row ending below the
                // height gets an empty measure, which matches the test Arrange applies.
                if (currentYOffset > height) {
                    c.Measure(Size.Empty);
                } else if (currentX == 1) {
                    if (currentY == 1) {
                        c.Measure(new Size(featuredSize, featuredSize));
                        // Set to the span so the increment below lands on the first column past
                        // the featured square.
                        currentX = _currentFeaturedSize;
                    } else if (currentY <= _currentFeaturedSize) {
                        c.Measure(normalSize);
                        // The increment then yields span + 2, because this child occupies column
                        // span + 1.
                        currentX = _currentFeaturedSize + 1;
                    } else {
                        c.Measure(normalSize);
                    }
                } else {
                    c.Measure(normalSize);
                }
                currentX++;
                if (currentX > capacity) {
                    currentX = 1;
                    currentY++;
                    if (currentY <= _currentFeaturedSize && capacity <= _currentFeaturedSize) {
                        currentY = _currentFeaturedSize + 1;
                    }
                }
            }
            return desiredSize;
        }

        /// <summary>
        /// Children that do not fit the height are arranged here: at the origin, with no size.
        /// </summary>
        private static readonly Rect NoPositionRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Rebuilds the positions from _currentFeaturedSize and a capacity recomputed from the
        /// final width.
        /// </summary>
        public Size Arrange(ICollection<UIElement> children, Size finalSize) {
            // Available size
            var width = finalSize.Width;
            children = children.Where(c => c.Visibility != Visibility.Collapsed).ToArray();
            
            // By convention, the height of the panel is restrained with the element size (which is a square)
            // This does not break the layout, as the availableSize.Height is used when calculating the number
            // of children that can fit in the panel.
            var height = double.IsNaN(_panel.Height) ? finalSize.Height : Math.Min(finalSize.Height, _panel.Height);
            height = double.IsNaN(_panel.MaxHeight) ? height : Math.Min(height, _panel.MaxHeight);

            var capacity = (int)((width + InterElementMargin) / (ElementSize + InterElementMargin));
            if (capacity < 1) {
                capacity = 1;
            }
            
            var currentX = 1;
            var currentY = 1;
            foreach (var c in children) {
                var actualSize = ElementSize;
                if (_currentFeaturedSize > 1) {
                    if (currentY == 1 && currentX == 1) {
                        actualSize = ElementSize * _currentFeaturedSize + (_currentFeaturedSize - 1) * InterElementMargin;
                    } 
                    else if (currentY == 1 && currentX == 2) {
                        // The second child of row 1 jumps past the featured square, for example to
                        // column 3 when the span is 2.
                        currentX = _currentFeaturedSize + 1;
                    } else if (currentY <= _currentFeaturedSize && currentX == 1) {
                        // In the rows the featured square still covers, the first child starts
                        // after the square instead of overlapping it.
                        currentX = _currentFeaturedSize + 1;
                    }
                }

                // Top edge of the row. The child is placed only if the row's bottom edge fits
                // within height, the same cut Measure applies.
                var offset = (currentY - 1)*ElementSize + (currentY - 1)*InterElementMargin;
                
                if (offset + ElementSize <= height) {                
                    var xOffset = (currentX - 1) * ElementSize + (currentX - 1) * InterElementMargin;
                    var rect = new Rect(xOffset, offset, actualSize, actualSize);
                    c.Arrange(rect);
                } else {
                    c.Arrange(NoPositionRect);
                }

                currentX++;

                if (currentX > capacity) {
                    currentX = 1;
                    currentY++;
                }
            }
            // A cursor back at column 1 means the last row was completed and currentY already
            // points at an empty row, so that row is not counted.
            if (currentX == 1) {
                currentY--;
            }
            var w = capacity*ElementSize + (capacity - 1)*InterElementMargin;
            var h = currentY*ElementSize + (currentY - 1)*InterElementMargin;
            
            // By convention, the return value of the panel is the desired size,
            // not the available size
            return new Size(w, h);
        }
        
    }






}
