/*
 * Watches an adapter's database connection event, opens the lost-connection dialog when the
 * connection drops and closes it through the model's exit command when the connection returns. All
 * state is static and shared: Initialize must run before any event can arrive, and the model last
 * created by Show is the one a reconnect closes.
 */
using System.Globalization;
using System.Threading;
using ZALNERO.Atlas.Adapter;

namespace ZALNERO.Atlas.UI
{
   /// <summary>
   /// Handles Reconnection for the ZALNERO ATLAS application.
   /// </summary>
   public static class DbConnectionHandler
   {
      private static DbConnectionManagerModel dbConnectionManagerModel;
      private static IAtlasAdapter atlasAdapter;
      private static CultureInfo culture;

      /// <summary>
      /// Configures <see cref="DbConnectionHandler"/> by the provided <see cref="IAtlasAdapter"/>
      /// and <see cref="CultureInfo"/> object.
      /// </summary>
      /// <param name="adapter">The adapter object.</param>
      /// <param name="cultureInfo">The culture info using in he application.</param>
      public static void Initialize(IAtlasAdapter adapter, CultureInfo cultureInfo)
      {
         // Ignores a null adapter and any call after the first, so the first adapter and culture
         // stay in effect and the handler is subscribed only once.
         if (adapter == null || atlasAdapter != null)
            return;

         atlasAdapter = adapter;
         culture = cultureInfo;
         atlasAdapter.DatabaseConnectedChanged += ServiceOnDbConnectionChanged;
      }

      /// <summary>
      /// Shows the Reconnect UI.User can reconnect manually from the  DB connected lost Window.
      /// 
      /// </summary>
      public static void Show()
      {
         dbConnectionManagerModel = new DbConnectionManagerModel();
         dbConnectionManagerModel.ShowDialog.Execute(null);
      }

      private static void ServiceOnDbConnectionChanged(object sender, bool connectStatus)
      {
         if (!connectStatus)
         {
            if (culture != null)
            {
               // Applies the configured culture to the thread raising the event before the dialog
               // model is created on it.
               Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            }
            Show();
         }
         else
         {
            if (dbConnectionManagerModel != null)
               dbConnectionManagerModel.ExitCommand.Execute(null);
         }
      }
   }
}
