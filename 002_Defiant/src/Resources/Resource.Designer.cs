#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("Defiant.Droid.Resource", IsApplication=true)]

namespace Defiant.Droid
{
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.ApplicationName = global::Defiant.Droid.Resource.String.ApplicationName;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.Hello = global::Defiant.Droid.Resource.String.Hello;
			global::Robotics.Mobile.Core.Resource.String.library_name = global::Defiant.Droid.Resource.String.library_name;
			global::XLabs.Platform.Resource.String.ApplicationName = global::Defiant.Droid.Resource.String.ApplicationName;
			global::XLabs.Platform.Resource.String.Hello = global::Defiant.Droid.Resource.String.Hello;
			global::XLabs.Forms.Resource.Color.calendar_active_month_bg = global::Defiant.Droid.Resource.Color.calendar_active_month_bg;
			global::XLabs.Forms.Resource.Color.calendar_bg = global::Defiant.Droid.Resource.Color.calendar_bg;
			global::XLabs.Forms.Resource.Color.calendar_divider = global::Defiant.Droid.Resource.Color.calendar_divider;
			global::XLabs.Forms.Resource.Color.calendar_highlighted_day_bg = global::Defiant.Droid.Resource.Color.calendar_highlighted_day_bg;
			global::XLabs.Forms.Resource.Color.calendar_inactive_month_bg = global::Defiant.Droid.Resource.Color.calendar_inactive_month_bg;
			global::XLabs.Forms.Resource.Color.calendar_selected_day_bg = global::Defiant.Droid.Resource.Color.calendar_selected_day_bg;
			global::XLabs.Forms.Resource.Color.calendar_selected_range_bg = global::Defiant.Droid.Resource.Color.calendar_selected_range_bg;
			global::XLabs.Forms.Resource.Color.calendar_text_active = global::Defiant.Droid.Resource.Color.calendar_text_active;
			global::XLabs.Forms.Resource.Color.calendar_text_inactive = global::Defiant.Droid.Resource.Color.calendar_text_inactive;
			global::XLabs.Forms.Resource.Color.calendar_text_selected = global::Defiant.Droid.Resource.Color.calendar_text_selected;
			global::XLabs.Forms.Resource.Color.calendar_text_selector = global::Defiant.Droid.Resource.Color.calendar_text_selector;
			global::XLabs.Forms.Resource.Color.calendar_text_unselectable = global::Defiant.Droid.Resource.Color.calendar_text_unselectable;
			global::XLabs.Forms.Resource.Dimension.calendar_day_headers_paddingbottom = global::Defiant.Droid.Resource.Dimension.calendar_day_headers_paddingbottom;
			global::XLabs.Forms.Resource.Dimension.calendar_month_title_bottommargin = global::Defiant.Droid.Resource.Dimension.calendar_month_title_bottommargin;
			global::XLabs.Forms.Resource.Dimension.calendar_month_topmargin = global::Defiant.Droid.Resource.Dimension.calendar_month_topmargin;
			global::XLabs.Forms.Resource.Dimension.calendar_text_medium = global::Defiant.Droid.Resource.Dimension.calendar_text_medium;
			global::XLabs.Forms.Resource.Dimension.calendar_text_small = global::Defiant.Droid.Resource.Dimension.calendar_text_small;
			global::XLabs.Forms.Resource.Drawable.ad16 = global::Defiant.Droid.Resource.Drawable.ad16;
			global::XLabs.Forms.Resource.Drawable.calendar_bg_selector = global::Defiant.Droid.Resource.Drawable.calendar_bg_selector;
			global::XLabs.Forms.Resource.Id.calendar_grid = global::Defiant.Droid.Resource.Id.calendar_grid;
			global::XLabs.Forms.Resource.Id.calendar_view = global::Defiant.Droid.Resource.Id.calendar_view;
			global::XLabs.Forms.Resource.Id.left_arrow = global::Defiant.Droid.Resource.Id.left_arrow;
			global::XLabs.Forms.Resource.Id.right_arrow = global::Defiant.Droid.Resource.Id.right_arrow;
			global::XLabs.Forms.Resource.Id.title = global::Defiant.Droid.Resource.Id.title;
			global::XLabs.Forms.Resource.Layout.calendar_pager_layout = global::Defiant.Droid.Resource.Layout.calendar_pager_layout;
			global::XLabs.Forms.Resource.Layout.calendar_picker = global::Defiant.Droid.Resource.Layout.calendar_picker;
			global::XLabs.Forms.Resource.Layout.dialog = global::Defiant.Droid.Resource.Layout.dialog;
			global::XLabs.Forms.Resource.Layout.month = global::Defiant.Droid.Resource.Layout.month;
			global::XLabs.Forms.Resource.Layout.week = global::Defiant.Droid.Resource.Layout.week;
			global::XLabs.Forms.Resource.String.ApplicationName = global::Defiant.Droid.Resource.String.ApplicationName;
			global::XLabs.Forms.Resource.String.Hello = global::Defiant.Droid.Resource.String.Hello;
			global::XLabs.Forms.Resource.String.day_name_format = global::Defiant.Droid.Resource.String.day_name_format;
			global::XLabs.Forms.Resource.String.full_date_format = global::Defiant.Droid.Resource.String.full_date_format;
			global::XLabs.Forms.Resource.String.invalid_date = global::Defiant.Droid.Resource.String.invalid_date;
			global::XLabs.Forms.Resource.String.library_name = global::Defiant.Droid.Resource.String.library_name;
			global::XLabs.Forms.Resource.String.month_name_format = global::Defiant.Droid.Resource.String.month_name_format;
			global::XLabs.Forms.Resource.Style.CalendarCell = global::Defiant.Droid.Resource.Style.CalendarCell;
			global::XLabs.Forms.Resource.Style.CalendarCell_CalendarDate = global::Defiant.Droid.Resource.Style.CalendarCell_CalendarDate;
			global::XLabs.Forms.Resource.Style.CalendarCell_DayHeader = global::Defiant.Droid.Resource.Style.CalendarCell_DayHeader;
			global::XLabs.Forms.Resource.Style.CalendarTitle = global::Defiant.Droid.Resource.Style.CalendarTitle;
			global::Xamarin.Forms.Platform.Resource.String.ApplicationName = global::Defiant.Droid.Resource.String.ApplicationName;
			global::Xamarin.Forms.Platform.Resource.String.Hello = global::Defiant.Droid.Resource.String.Hello;
		}
		
		public partial class Attribute
		{
			
			// aapt resource value: 0x7f010001
			public const int lineColor = 2130771969;
			
			// aapt resource value: 0x7f010003
			public const int lineHeightSelected = 2130771971;
			
			// aapt resource value: 0x7f010002
			public const int lineHeightUnselected = 2130771970;
			
			// aapt resource value: 0x7f010000
			public const int segmentedControlOptionStyle = 2130771968;
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Color
		{
			
			// aapt resource value: 0x7f05000f
			public const int background = 2131034127;
			
			// aapt resource value: 0x7f050000
			public const int calendar_active_month_bg = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int calendar_bg = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int calendar_divider = 2131034114;
			
			// aapt resource value: 0x7f050005
			public const int calendar_highlighted_day_bg = 2131034117;
			
			// aapt resource value: 0x7f050003
			public const int calendar_inactive_month_bg = 2131034115;
			
			// aapt resource value: 0x7f050004
			public const int calendar_selected_day_bg = 2131034116;
			
			// aapt resource value: 0x7f050006
			public const int calendar_selected_range_bg = 2131034118;
			
			// aapt resource value: 0x7f050008
			public const int calendar_text_active = 2131034120;
			
			// aapt resource value: 0x7f050007
			public const int calendar_text_inactive = 2131034119;
			
			// aapt resource value: 0x7f050009
			public const int calendar_text_selected = 2131034121;
			
			// aapt resource value: 0x7f050013
			public const int calendar_text_selector = 2131034131;
			
			// aapt resource value: 0x7f05000a
			public const int calendar_text_unselectable = 2131034122;
			
			// aapt resource value: 0x7f050010
			public const int gray = 2131034128;
			
			// aapt resource value: 0x7f050012
			public const int green = 2131034130;
			
			// aapt resource value: 0x7f05000d
			public const int highlight = 2131034125;
			
			// aapt resource value: 0x7f05000c
			public const int light = 2131034124;
			
			// aapt resource value: 0x7f050011
			public const int light_gray = 2131034129;
			
			// aapt resource value: 0x7f05000b
			public const int normal = 2131034123;
			
			// aapt resource value: 0x7f050014
			public const int segmented_control_text = 2131034132;
			
			// aapt resource value: 0x7f05000e
			public const int selected = 2131034126;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public partial class Dimension
		{
			
			// aapt resource value: 0x7f060000
			public const int calendar_day_headers_paddingbottom = 2131099648;
			
			// aapt resource value: 0x7f060002
			public const int calendar_month_title_bottommargin = 2131099650;
			
			// aapt resource value: 0x7f060001
			public const int calendar_month_topmargin = 2131099649;
			
			// aapt resource value: 0x7f060003
			public const int calendar_text_medium = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int calendar_text_small = 2131099652;
			
			// aapt resource value: 0x7f060007
			public const int default_text_size = 2131099655;
			
			// aapt resource value: 0x7f060005
			public const int segmented_control_default_height = 2131099653;
			
			// aapt resource value: 0x7f060006
			public const int segmented_control_text_size = 2131099654;
			
			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int ad16 = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int bg_edittext = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int bg_edittext_focused = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int bg_edittext_normal = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int button_full = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int button_full_down = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int button_full_red = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int button_full_up = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int button_half = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int button_half_down = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int button_half_up = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int calendar_bg_selector = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int defiant_scrubber_control_disabled_holo = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int defiant_scrubber_control_focused_holo = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int defiant_scrubber_control_normal_holo = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int defiant_scrubber_control_pressed_holo = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int defiant_scrubber_control_selector_holo_light = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int defiant_scrubber_primary_holo = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int defiant_scrubber_progress_horizontal_holo_light = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int defiant_scrubber_secondary_holo = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int defiant_scrubber_track_holo_light = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int header_background = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int header_banner = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int header_banner_bak = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int header_logo = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int high_brightness = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int home = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int ic_launcher = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int icon = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int light = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int low_brightness = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int no_light = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int photo_frame_grey = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int segmented_control_background = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int segmented_control_first_background = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int segmented_control_last_background = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int switch_thumb = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int toggle_off = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int toggle_on = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int wifi_icon = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int yuan = 2130837544;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f080004
			public const int calendar_grid = 2131230724;
			
			// aapt resource value: 0x7f080001
			public const int calendar_view = 2131230721;
			
			// aapt resource value: 0x7f080003
			public const int left_arrow = 2131230723;
			
			// aapt resource value: 0x7f080002
			public const int right_arrow = 2131230722;
			
			// aapt resource value: 0x7f080000
			public const int title = 2131230720;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int calendar_pager_layout = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int calendar_picker = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int dialog = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int month = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int SegmentedControl = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int week = 2130903045;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f040001
			public const int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f040000
			public const int Hello = 2130968576;
			
			// aapt resource value: 0x7f040003
			public const int day_name_format = 2130968579;
			
			// aapt resource value: 0x7f040006
			public const int full_date_format = 2130968582;
			
			// aapt resource value: 0x7f040004
			public const int invalid_date = 2130968580;
			
			// aapt resource value: 0x7f040002
			public const int library_name = 2130968578;
			
			// aapt resource value: 0x7f040005
			public const int month_name_format = 2130968581;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7f070008
			public const int App_EditTextStyle = 2131165192;
			
			// aapt resource value: 0x7f070001
			public const int CalendarCell = 2131165185;
			
			// aapt resource value: 0x7f070003
			public const int CalendarCell_CalendarDate = 2131165187;
			
			// aapt resource value: 0x7f070002
			public const int CalendarCell_DayHeader = 2131165186;
			
			// aapt resource value: 0x7f070000
			public const int CalendarTitle = 2131165184;
			
			// aapt resource value: 0x7f070007
			public const int CustomTheme = 2131165191;
			
			// aapt resource value: 0x7f070009
			public const int DefiantSeekBar = 2131165193;
			
			// aapt resource value: 0x7f070005
			public const int SegmentedControlOption = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int Theme_Defiant = 2131165190;
			
			// aapt resource value: 0x7f070004
			public const int Theme_Splash = 2131165188;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public partial class Styleable
		{
			
			public static int[] SegmentedControlOption = new int[] {
					2130771968,
					2130771969,
					2130771970,
					2130771971};
			
			// aapt resource value: 1
			public const int SegmentedControlOption_lineColor = 1;
			
			// aapt resource value: 3
			public const int SegmentedControlOption_lineHeightSelected = 3;
			
			// aapt resource value: 2
			public const int SegmentedControlOption_lineHeightUnselected = 2;
			
			// aapt resource value: 0
			public const int SegmentedControlOption_segmentedControlOptionStyle = 0;
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
