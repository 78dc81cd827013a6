// Stand-in of the game server's mailbox actions (not rebuilt): a player's mails are their copy of Data/Player/mail/list.json
// (answers "mail/list") and, by mail id, of Data/Player/mail/detail.json (content and attachment). mail/detail answers one
// mail and marks it read; mail/receive hands the attachments of unreceived mails to the player's items ("player/item").
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Mail
    {
        const int STATE_NOT_READ = 0;
        const int STATE_READ = 1;
        const int STATE_RECEIVED = 2;

        static JObject MailList(Player player)
        {
            return (JObject)player.State["mail/list"]["mail_list_data"];
        }

        static JObject MailDetail(Player player, string mailId)
        {
            JObject mail = (JObject)player.State["mail/detail"][mailId];
            if (mail == null || MailList(player)[mailId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no mail " + mailId);
            return mail;
        }

        static void SetState(Player player, string mailId, int state)
        {
            MailList(player)[mailId]["state"] = state;
            player.State["mail/detail"][mailId]["state"] = state;
        }

        // body: mail_id. Answers APIClass.Mail_Detail; an unread mail becomes read.
        [Action("mail/detail")]
        static object Detail(Request request)
        {
            Player player = request.NeedPlayer();
            string mailId = request.Get("mail_id");
            JObject mail = MailDetail(player, mailId);
            if ((int)mail["state"] == STATE_NOT_READ)
                SetState(player, mailId, STATE_READ);
            return mail;
        }

        // body: mail_id (array). Answers APIClass.Mail_Receive: the attachments handed over and the mails they came from.
        [Action("mail/receive")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken ids = request.Body["mail_id"];
            IEnumerable<string> mailIds = ids is JArray ? ids.Select(id => id.ToString()) : new[] { request.Get("mail_id") };
            JArray receiveList = new JArray();
            JArray receiveMailId = new JArray();
            foreach (string mailId in mailIds)
            {
                JObject mail = MailDetail(player, mailId);
                if (!(bool)MailList(player)[mailId]["is_attach"] || (int)mail["state"] == STATE_RECEIVED)
                    continue;
                foreach (JToken attachment in (JArray)mail["attachment"])
                {
                    Wallet.Give(player, (int)attachment["reward_type"], (string)attachment["reward_id"], (int)attachment["quantity"]);
                    receiveList.Add(attachment.DeepClone());
                }
                SetState(player, mailId, STATE_RECEIVED);
                receiveMailId.Add(int.Parse(mailId));
            }
            JObject answer = new JObject();
            answer["receive_list"] = receiveList;
            answer["receive_mail_id"] = receiveMailId;
            return answer;
        }
    }
}
