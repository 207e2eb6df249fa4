namespace DocumentationMaintenance
{
    internal partial class DocumentationMaintenancePanel2 : System.Windows.Forms.UserControl
    {
        private void OnFindMissingDocumentationClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            var propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            bool value = (findMissingToolbarsManager.Toolbars[0].Tools["Public"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("FindMissingDocumentationPublic", value.ToString());
            
            value = (findMissingToolbarsManager.Toolbars[0].Tools["Internal"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("FindMissingDocumentationInternal", value.ToString());

            value = (findMissingToolbarsManager.Toolbars[0].Tools["Protected"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("FindMissingDocumentationProtected", value.ToString());

            value = (findMissingToolbarsManager.Toolbars[0].Tools["Private"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("FindMissingDocumentationPrivate", value.ToString());

            value = (findMissingToolbarsManager.Toolbars[0].Tools["Inherited"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("FindMissingDocumentationInherited", value.ToString());

            if (refreshTimer != null)
            {
                try
                {
                    refreshTimer.Stop();
                    refreshTimer.Start();
                }
                catch (System.Exception)
                { }
            }
        }

        private void OnSyncWithMemberSignatureClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            var propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            bool value = (dockToolbarsManager.Toolbars[0].Tools["Public"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("SyncWithMemberSignaturePublic", value.ToString());

            value = (dockToolbarsManager.Toolbars[0].Tools["Internal"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("SyncWithMemberSignatureInternal", value.ToString());

            value = (dockToolbarsManager.Toolbars[0].Tools["Protected"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("SyncWithMemberSignatureProtected", value.ToString());

            value = (dockToolbarsManager.Toolbars[0].Tools["Private"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("SyncWithMemberSignaturePrivate", value.ToString());

            value = (dockToolbarsManager.Toolbars[0].Tools["Inherited"] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked;
            propertyService.SetProperty("SyncWithMemberSignatureInherited", value.ToString());

            if (refreshTimer != null)
            {
                try
                {
                    refreshTimer.Stop();
                    refreshTimer.Start();
                }
                catch (System.Exception)
                { }
            }
        }

    }
}
