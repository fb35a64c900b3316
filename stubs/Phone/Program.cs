// The phone: the host's part and no more. It gives the app a data folder of its own, launches
// the app's MainActivity as Android would, prints the screen after each action and takes the
// person's actions from the terminal (README.md lists them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

string home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".obranor-phone");
Directory.CreateDirectory(Path.Combine(home, "Documents"));
Environment.SetEnvironmentVariable("HOME", home);

FormsAppCompatActivity activity = (FormsAppCompatActivity)Activity.Launch(Assembly.Load("OBRANOR.Droid"));
int shownUris = 0;
Print();

string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    try
    {
        string[] words = line.Split(' ', 2);
        Act(words[0], words.Length > 1 ? words[1] : "");
    }
    catch (InvalidOperationException e) when (e.Source == "System.Linq")
    {
        Console.WriteLine("not on the screen: " + line);
    }
    catch (Exception e)
    {
        Console.WriteLine("the app failed: " + e);
    }
    Print();
}

void Act(string action, string text)
{
    FlyoutPage main = (FlyoutPage)Xamarin.Forms.Application.Current.MainPage;
    switch (action)
    {
        case "menu" when text == "":
            main.IsPresented = true;
            break;
        case "menu":
            ListView menu = ((OBRANOR.FlyoutMenuPage)main.Flyout).listView;
            menu.SelectedItem = menu.ItemsSource.Cast<OBRANOR.FlyoutMenuPageItem>().First(i => i.Title == text);
            break;
        case "click":
            Find<Button>(Front()).First(b => b.Text == text).SendClicked();
            break;
        case "tap":
        case "more":
        case "delete":
            ListView list = Find<ListView>(Front()).First();
            Cell cell = Rows(list).First(c => Texts(c).Any(t => t.Contains(text)));
            if (action == "tap")
            {
                list.NotifyRowTapped(Rows(list).IndexOf(cell), cell);
            }
            else
            {
                ((IMenuItemController)cell.ContextActions.First(a => a.Text.ToLower() == action)).Activate();
            }
            break;
        case "refresh":
            Find<ListView>(Front()).First().SendRefreshing();
            break;
        case "back":
            // An open drawer closes first, as on Android.
            if (main.IsPresented)
            {
                main.IsPresented = false;
            }
            else
            {
                main.SendBackButtonPressed();
            }
            break;
        case "yes":
        case "no":
            if (activity.Alert != null)
            {
                activity.AnswerAlert(action == "yes");
            }
            else if (activity.PermissionPrompt != null)
            {
                activity.AnswerPermissionPrompt(action == "yes");
            }
            break;
        case "camera":
            PermissionRequest request = new PermissionRequest(PermissionRequest.ResourceVideoCapture);
            WebView().WebChromeClient.OnPermissionRequest(request);
            Console.WriteLine(request.Granted.Length > 0 ? "[camera] the page may use the camera" : "[camera] the page may not use the camera");
            break;
        case "sleep":
            Xamarin.Forms.Application.Current.SendSleep();
            break;
        case "resume":
            Xamarin.Forms.Application.Current.SendResume();
            break;
        case "fail":
            WebView().GoTo(text, false);
            break;
        case var address when line.Contains("://"):
            WebView().GoTo(line);
            break;
        default:
            Console.WriteLine("no such action: " + line);
            break;
    }
}

Android.Webkit.WebView WebView()
{
    return Platform.GetRenderer(Find<Xamarin.Forms.WebView>(Front()).First()).Control;
}

Page Front()
{
    FlyoutPage main = (FlyoutPage)Xamarin.Forms.Application.Current.MainPage;
    return main.IsPresented || main.Detail == null ? main.Flyout : ((NavigationPage)main.Detail).CurrentPage;
}

// The visible elements of a kind, in the order they are on the screen.
IEnumerable<T> Find<T>(Element element) where T : Element
{
    if (element is VisualElement visual && !visual.IsVisible)
    {
        return Enumerable.Empty<T>();
    }
    IEnumerable<T> children = ((IElementController)element).LogicalChildren.SelectMany(Find<T>);
    return element is T found ? new[] { found }.Concat(children) : children;
}

List<Cell> Rows(ListView list)
{
    return ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Cell>().ToList();
}

IEnumerable<string> Texts(Element element)
{
    switch (element)
    {
        case TextCell cell:
            return new[] { cell.Text };
        case ViewCell cell:
            return Texts(cell.View);
        case Label label:
            return new[] { Plain(label.Text ?? "") };
        default:
            return ((IElementController)element).LogicalChildren.SelectMany(Texts);
    }
}

string Plain(string html)
{
    return Regex.Replace(html.Replace("<br>", "\n"), "<[^>]+>", "");
}

void Print()
{
    Page page = Front();
    Console.WriteLine($"==== {page.Title} ====");
    foreach (VisualElement element in Find<VisualElement>(page))
    {
        switch (element)
        {
            case Xamarin.Forms.WebView web:
                Android.Webkit.WebView control = Platform.GetRenderer(web).Control;
                Console.WriteLine("[web view] " + (control.Html != null ? Plain(control.Html) : control.Url));
                break;
            case ListView list:
                Rows(list).ForEach(row => Console.WriteLine("  * " + string.Join(" | ", Texts(row))));
                break;
            case Label label when !(label.Parent is ViewCell) && !(label.Parent?.Parent is ViewCell):
                Console.WriteLine(Texts(label).First());
                break;
            case Button button:
                Console.WriteLine($"[{button.Text}]");
                break;
        }
    }
    if (activity.Alert != null)
    {
        Console.WriteLine($"[alert] {activity.Alert.Title} {activity.Alert.Message} ({activity.Alert.Accept}: yes, {activity.Alert.Cancel}: no)");
    }
    if (activity.PermissionPrompt != null)
    {
        Console.WriteLine($"[permission] Allow TalnoLix: {string.Join(", ", activity.PermissionPrompt)}? (yes/no)");
    }
    foreach (Uri uri in activity.OpenedUris.Skip(shownUris))
    {
        Console.WriteLine("[phone's browser] " + uri);
    }
    shownUris = activity.OpenedUris.Count;
}
