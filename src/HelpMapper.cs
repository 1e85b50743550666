/// <summary>
/// Callback that receives a help topic; TOPIC lists twelve topics, numbered from 0.
/// </summary>
public delegate void HelpTopicEventHandler(TOPIC topic);

public enum TOPIC
{
    config_edition,
    db_editor,
    device_selection,
    device_status,
    installation,
    static_editor,
    table_of_content,
    tasks,
    troubleshooting,
    ub_testing,
    uciip,
    uni_overview
}
